// Stand-in for UnityEngine.Material and Shader: plain state holders; nothing is drawn. Shaders
// are art, so Shader.Find gives a blank shader of that name (the same one each time).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> properties;

		/// <summary>A blank material, as a renderer whose art is missing holds.</summary>
		internal Material()
		{
			properties = new Dictionary<string, object>();
		}

		/// <summary>A copy of source: its shader, render queue and properties.</summary>
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Shader shader { get; set; }

		/// <summary>The draw order; 2000 (opaque geometry) unless set.</summary>
		public int renderQueue { get; set; } = 2000;

		public Texture mainTexture
		{
			get
			{
				return GetTexture("_MainTex");
			}
			set { SetTexture("_MainTex", value); }
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			properties[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			object texture;
			properties.TryGetValue(propertyName, out texture);
			return texture as Texture;
		}

		public void SetFloat(string propertyName, float value)
		{
			properties[propertyName] = value;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader()
		{
		}

		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				shaders[name] = shader;
			}
			return shader;
		}
	}
}
