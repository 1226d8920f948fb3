/*
 * Round-trips objects through XML files with XmlSerializer. Deserialize needs a non-null obj,
 * because its runtime type picks the serializer, and it returns false only when the file is
 * missing.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Bullet.sys
{
	public static class Tools
	{
		public static void Serialize(Object obj, string fileName)
		{
			XmlSerializer serializer = new XmlSerializer(obj.GetType());
			XmlWriter writer = XmlWriter.Create(fileName);
			serializer.Serialize(writer, obj);
			writer.Close();
		}

		public static bool Deserialize<T>(ref T obj, string filename)
		{
			if (!File.Exists(filename))
				return false;

			XmlSerializer serializer = new XmlSerializer(obj.GetType());
			XmlReader xmlReader = XmlReader.Create(filename);

			try
			{
				obj = (T)serializer.Deserialize(xmlReader);
			}
			finally
			{
				xmlReader.Close();
			}

			return true;
		}
	}
}
