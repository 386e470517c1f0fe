/*
 * Maps a Config XML document whose Advertisement element holds the ad settings as an AdInfo.
 * fromText logs the exception and returns null when the text does not parse.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

// Root element name
[XmlRoot("Config")]
[System.Serializable]
public class ConfigInfo 
{
    // Elements and attributes mapping 
	[XmlElement("Advertisement")]
    public AdInfo adInfo;
	 
    
    public static ConfigInfo fromText(string text) {
        XmlSerializer serializer = new XmlSerializer(typeof(ConfigInfo));
        ConfigInfo result = null;
        try {
            XmlTextReader reader = new XmlTextReader(new StringReader(text));
            // External resources referenced from the document are not resolved while parsing.
            reader.XmlResolver = null;
            result = serializer.Deserialize(reader) as ConfigInfo;
        }catch(Exception ex) {
            Debug.LogException(ex);
        }
        return result;
    }
    
}
