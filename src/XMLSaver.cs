/*
 * Generic helper that writes an object to a file as XML for type ObjectType and reads it back,
 * returning default(ObjectType) when the file doesn't exist.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public static class XMLSaver<ObjectType>
{
	public static void Save(object obj, string fileName)
	{
		StreamWriter streamWriter = new StreamWriter(fileName);
		try
		{
			// The serializer is built for ObjectType, not for the runtime type of obj.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(ObjectType));
			xmlSerializer.Serialize(streamWriter, obj);
		}
		catch (SerializationException exception)
		{
			Debug.Log("Failed to serialize. Reason: " + exception.Message);
			// The exception is logged and rethrown, and the finally block still closes the stream.
			throw;
		}
		finally
		{
			streamWriter.Close();
		}
	}

	public static ObjectType Load(string fileName)
	{
		if (!File.Exists(fileName))
			return default(ObjectType);
		
		StreamReader streamReader = new StreamReader(fileName);
		try
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(ObjectType));
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTD processing is refused and no resolver is set, so the document can't pull in
			// external entities.
			readerSettings.ProhibitDtd = true;
			readerSettings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(streamReader, readerSettings);
			
			return (ObjectType)xmlSerializer.Deserialize(xmlReader);
		}
		catch (SerializationException exception)
		{
			Debug.Log("Failed to deserialize. Reason: " + exception.Message);
			throw;
		}
		finally
		{
			streamReader.Close();
		}
	}
	
}
