/*
 * Reads one flat settings format by string searching instead of a real XML parser. After stripping
 * the header, the logo_settings attributes become entry 0, and each following <logo .../> element
 * adds one Hashtable until none is found. Attributes are split on spaces and '=', so values must
 * be quoted and can contain neither.
 */
using System;
using UnityEngine;

[Serializable]
public class XMLParser {

    public virtual System.Collections.Hashtable[] ParseString (string aXMLString){
		UnityScript.Lang.Array list	= new UnityScript.Lang.Array();
		aXMLString					= RemoveXMLHeaderTag(aXMLString);
		// Read before RemoveSystemTag, which cuts away this opening tag.
		list.Push(GetElementAttributes(aXMLString, "logo_settings"));
		aXMLString					= RemoveSystemTag(aXMLString);
        for(System.Collections.Hashtable logoAttributes	= GetElementAttributes(aXMLString, "logo"); logoAttributes != null; logoAttributes = GetElementAttributes(aXMLString, "logo"))
        {
			list.Push(logoAttributes);
			// Cuts through the first "/>" so the next pass finds the next logo element.
			aXMLString				= RemoveBodyTag(aXMLString);
        }
		return (System.Collections.Hashtable[])list.ToBuiltin(typeof(System.Collections.Hashtable));
	}
	
	private System.Collections.Hashtable GetElementAttributes(string aXMLString, string aElementName)
	{
		var	startTagPos	= aXMLString.IndexOf("<" + aElementName + " ");
		// The first '>' in the whole string is used, so the element is found only when its tag is
		// the first one left; otherwise null is returned.
		var	tagEndPos 	= aXMLString.IndexOf(">");
		if(startTagPos > -1 && tagEndPos > startTagPos) // Open tag, close tag found
		{
			var attributesList	= new System.Collections.Hashtable();
			// Skips '<', the name and the space: for "logo", 6 characters past startTagPos.
			var attributesStart	= startTagPos + 2 + aElementName.Length;
			var attrStr			= aXMLString.Substring( attributesStart, tagEndPos - attributesStart );
			attrStr				= attrStr.Trim();
			var pairs			= attrStr.Split(' ');
			for(var i = 0; i < pairs.Length; ++i)
			{
				var attribs 		= pairs[i];
				// Drops the "/" left by a self-closing tag that is written with a space before
				// "/>".
				if(attribs != "/")
				{
					var pair		= attribs.Split('=');
					var attr		= pair[0];
					var value		= pair[1];
					// Removes the first and last characters, the quotes: "\"a.png\"" becomes
					// a.png.
					attributesList[attr]	= value.Substring(1, value.Length - 2);
				}
			}
			return attributesList;
		}
		return null;
	}
	
	private string RemoveBodyTag(string aXMLString)
	{
		var	startTagPos	= aXMLString.IndexOf("<logo ");
		var	tagEndPos 	= aXMLString.IndexOf("/>");
		if(startTagPos > -1 && tagEndPos > startTagPos)
		{
			aXMLString = aXMLString.Substring(tagEndPos + 2);
		}
		return aXMLString;
	}

	private string RemoveSystemTag(string aXMLString)
	{
		var startTagPos	= aXMLString.IndexOf(">");
		var tagEndPos	= aXMLString.IndexOf("</logo_settings>");
		if(startTagPos > -1 && tagEndPos > startTagPos)
			aXMLString = aXMLString.Substring(startTagPos + 1, tagEndPos - startTagPos - 1);
		return aXMLString;
	}
		
	private string RemoveXMLHeaderTag(string aXMLString)
	{
		var	startTagPos	= aXMLString.IndexOf("<?xml");
		var	tagEndPos	= aXMLString.IndexOf("?>");
		if(startTagPos > -1 && tagEndPos > startTagPos)
			aXMLString = aXMLString.Substring(tagEndPos + 2);
		return aXMLString;
	}
}

[Serializable]
public class XMLTag
{
	public string Name;
	public object Value;
	public UnityScript.Lang.Array Children;

	public XMLTag(string aName, object aValue)
    {
		Children = new UnityScript.Lang.Array();
		Name = aName;
		Value = aValue;
	}
}
