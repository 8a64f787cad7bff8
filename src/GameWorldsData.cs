/*
 * Describes per-world settings for XML serialization: the root GameWorldsData holds a WorldsParams
 * array of WorldParams items, each with difficulty and world attributes and a minStars element.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
[XmlRoot("GameWorldsData")]
public class GameWorldsData {

	[XmlArray("WorldsParams")]
	[XmlArrayItem("WorldParams")]
	public List<WorldParams> Worlds = new List<WorldParams>();
	
	public GameWorldsData(){}

}

[Serializable]
public class WorldParams {
	
	[XmlAttribute("difficulty")]
	public int difficulty;
	
	[XmlAttribute("world")]
	public int world;
	
	[XmlElement("minStars")]
	public int minStars;

}
