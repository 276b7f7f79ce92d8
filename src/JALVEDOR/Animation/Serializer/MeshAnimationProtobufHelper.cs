namespace JALVEDOR.Animation.Serializer
{
	using System.IO;
	using ProtoBuf;
	using UnityEngine;
	
	public class MeshAnimationProtobufHelper
	{		
		private static MeshAnimationSerializer serializer = new MeshAnimationSerializer();

        /// <summary>
        /// Reads the whole byte array as one object of type T.
        /// </summary>
        public static T DeserializeProtoObject<T>(byte[] bytes)
        {
			using(MemoryStream stream = new MemoryStream(bytes))
			{
 				return (T) serializer.Deserialize(stream, null, typeof(T));
 			}        	
        }          
        
        public static void SerializeObject<T>(string filePath, T serializedObject)
        {
        	// FileMode.Create overwrites any existing file.
        	using(FileStream fs = new FileStream(filePath, FileMode.Create))
        	{
        		serializer.Serialize(fs, serializedObject);
        	}
        }        
	}
}
