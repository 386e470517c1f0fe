using System.Xml.Serialization;

/// <summary>
/// The Advertisement element of the remote config: seconds between interstitials and the current
/// cross-promotion tag.
/// </summary>
[System.Serializable]
public class AdInfo
{
	[XmlElement("AdInterval")]
	public int adInterval;

	[XmlElement("CrossPromo")]
	public string crossPromo;
}
