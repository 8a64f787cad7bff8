/*
 * Loads localized strings for one language from the languages_texts XML resource into a static
 * table and serves them by name to UI labels. Until setLanguage has run, getString returns empty
 * strings.
 */
using System;
using System.Xml;
using System.Collections;
using UnityEngine;


public class LangScript
{
    private static Hashtable Strings;

    private static string currentLanguage = GameData.DefaultLanguage;

    public static void setLanguage(string language)
    {
        TextAsset xmlText = (TextAsset)Resources.Load("languages_texts", typeof(TextAsset));

        XmlDocument xmlDocument = new XmlDocument();

        xmlDocument.LoadXml(xmlText.text);

        // The table is rebuilt on every call, so strings from an earlier language never linger.
        Strings = new Hashtable();

        XmlElement element = xmlDocument.DocumentElement[language];

        if (element != null)
        {
            IEnumerator elemEnum = element.GetEnumerator();
            while (elemEnum.MoveNext())
            {
                XmlElement xmlItem = (XmlElement)elemEnum.Current;
                // Each child element maps its name attribute to its inner text; a repeated name
                // makes Hashtable.Add throw.
                Strings.Add(xmlItem.GetAttribute("name"), xmlItem.InnerText);
            }
            currentLanguage = language;
        }
        else
        {
            Debug.Log("The specified language does not exist: " + language + ", switch to default language");
            // An unknown language falls back to the default by calling this method again.
            setLanguage(GameData.DefaultLanguage);
        }
    }

    public static string getLanguage()
    {
        return currentLanguage;
    }

    public static string getString(string name)
    {
        if (Strings == null)
        {
            return string.Empty;
        }

        if (!Strings.ContainsKey(name)){
            Debug.LogError("The specified string does not exist: " + name);
            return string.Empty;
        }

        return (String)Strings[name];
    }
}
