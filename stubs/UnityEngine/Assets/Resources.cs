// Stand-in for UnityEngine.Resources: Load reads a text asset from src/Resources (a file named
// after the asset with a text extension: .txt, .json, .xml, .bytes, ...). Art is not in the
// repository, so any other asset loads as a blank placeholder of the asked type: an empty
// prefab (an object outside the scene) for GameObject or no type, a prefab holding the asked
// component, or an empty asset; a data asset (ScriptableObject) takes its fields from a JSON
// text file of its name when there is one. A load gives the same object each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>The text asset at path when systemTypeInstance allows one, else a blank asset
		/// of that type; null only for a text asset that is not there.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			return Cached(path + "|" + systemTypeInstance.FullName, () =>
			{
				TextAsset text = systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset) ? ReadTextAsset(path) : null;
				if (text != null || systemTypeInstance == typeof(TextAsset))
				{
					return text;
				}
				return Blank(systemTypeInstance, path);
			});
		}

		/// <summary>An asset built into the engine (a font, a shader): a blank one of that type.</summary>
		public static Object GetBuiltinResource(Type type, string path)
		{
			return Cached("builtin|" + path + "|" + type.FullName, () => Blank(type, path));
		}

		static Object Cached(string key, Func<Object> load)
		{
			Object asset;
			if (!loaded.TryGetValue(key, out asset) || asset == null)
			{
				asset = load();
				loaded[key] = asset;
			}
			return asset;
		}

		/// <summary>Unloads the assets no one uses. Blank assets hold nothing, so they are kept.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			PlayerLoop.NextFrame(op.Complete);
			return op;
		}

		static TextAsset ReadTextAsset(string path)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)
				&& textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
			if (file == null)
			{
				return null;
			}
			TextAsset asset = new TextAsset(File.ReadAllBytes(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		/// <summary>Sets a data asset's serialized fields from the JSON object of its text file
		/// under src/Resources, as Unity reads them from the asset.</summary>
		static void Fill(Object asset, string json)
		{
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
			foreach (JsonProperty value in JsonDocument.Parse(json).RootElement.EnumerateObject())
			{
				FieldInfo field = asset.GetType().GetField(value.Name);
				field.SetValue(asset, value.Value.Deserialize(field.FieldType, options));
			}
		}

		/// <summary>A blank asset of the given type, named after the file of its path, standing in for
		/// art that is not there; a blank prefab is handed to PlayerLoop.PrefabBuilder to fill, a text
		/// asset takes its bytes from PlayerLoop.TextAssetBuilder.</summary>
		internal static Object Blank(Type type, string path)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			Object asset;
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject prefab = GameObject.NewAsset(name);
				if (PlayerLoop.PrefabBuilder != null)
				{
					PlayerLoop.PrefabBuilder(path, prefab);
				}
				asset = prefab;
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				return GameObject.NewAsset(name).AddComponent(type);
			}
			else if (type == typeof(TextAsset))
			{
				asset = new TextAsset((PlayerLoop.TextAssetBuilder != null ? PlayerLoop.TextAssetBuilder(path) : null) ?? new byte[0]);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				asset = ScriptableObject.CreateInstance(type);
				TextAsset data = ReadTextAsset(path);
				if (data != null)
				{
					Fill(asset, data.text);
				}
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
			}
			asset.name = name;
			return asset;
		}
	}
}
