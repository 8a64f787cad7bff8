/*
 * Static helpers that parse an XML element's inner text into a typed out value, falling back to
 * the default only when the element itself is null.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class GeneralUtilsScript : MonoBehaviour {

    public static void setBoolValue(XmlElement xmlElement, out bool outValue, bool defValue)
    {
        if (xmlElement != null)
        {
            bool boolValue;
            // If the element exists but its text does not parse, the result is false rather than
            // defValue, because TryParse sets its out value to the type default on failure.
            bool.TryParse(xmlElement.InnerText, out boolValue);

            outValue = boolValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    public static void setUintValue(XmlElement xmlElement, out uint outValue, uint defValue)
    {
        if (xmlElement != null)
        {
            uint uintValue;
            uint.TryParse(xmlElement.InnerText, out uintValue);

            outValue = uintValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    public static void setFloatValue(XmlElement xmlElement, out float outValue, float defValue)
    {
        if (xmlElement != null)
        {
            float floatValue;
            // Parsing uses the invariant culture, so "1,000.5" reads as 1000.5 whatever the device
            // locale is; unparseable text gives 0.
            float.TryParse(xmlElement.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue);

            outValue = floatValue;
        }
        else
        {
            outValue = defValue;
        }
    }

    public static void setLongValue(XmlElement xmlElement, out long outValue, long defValue)
    {
        if (xmlElement != null)
        {
            long longValue;
            long.TryParse(xmlElement.InnerText, out longValue);

            outValue = longValue;
        }
        else
        {
            outValue = defValue;
        }
    }
}
