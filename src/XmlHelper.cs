/*
 * Reads and writes simple name/value settings as child elements of an XML element. The bool, int
 * and float CreateElement overloads turn their value into text and call the string overload, which
 * creates and appends the element. The GetElementValue overloads read the first matching element's
 * text and parse it back into the requested type, returning false when the element is absent or
 * the text does not parse.
 */
using System;
using System.Xml;

namespace GarroRa
{
    public class xmlHelper
    {
        public static XmlElement CreateElement(XmlDocument xmlDoc, XmlElement xmlRoot, string strName, string strValue)
        {
            // A null or empty name yields null and nothing is appended, so callers must handle a
            // null result.
            if (String.IsNullOrEmpty(strName))
                return null;

            XmlElement ele = xmlDoc.CreateElement(strName);

            ele.InnerText = strValue;

            xmlRoot.AppendChild(ele);
            return ele;
        }

        public static XmlElement CreateElement(XmlDocument xmlDoc, XmlElement xmlRoot, string strName, bool bValue)
        {
            string strValue = "";
            // The text is written as "True" or "False", which matches the exact comparison used by
            // the bool reader.
            if (bValue)
                strValue = "True";
            else
                strValue = "False";
            return CreateElement(xmlDoc, xmlRoot, strName, strValue);
        }

        public static XmlElement CreateElement(XmlDocument xmlDoc, XmlElement xmlRoot, string strName, int nValue)
        {
            string strValue = nValue.ToString();
            return CreateElement(xmlDoc, xmlRoot, strName, strValue);
        }

        public static XmlElement CreateElement(XmlDocument xmlDoc, XmlElement xmlRoot, string strName, float fValue)
        {            
            // ToString here and TryParse in the reader both use the current culture, so a value
            // round-trips only when it is written and read under the same decimal separator.
            string strValue = fValue.ToString();
            return CreateElement(xmlDoc, xmlRoot, strName, strValue);
        }

        #region Get Element

        public static XmlElement GetElement(XmlElement xmlRoot, string strName)
        {

            // An element with no children cannot contain a match, so the search is skipped.
            if (!xmlRoot.HasChildNodes)
                return null;

            // GetElementsByTagName searches all descendants, not only direct children, and the
            // first match in document order is the one returned.
            XmlNodeList nl = xmlRoot.GetElementsByTagName(strName);
            if (nl.Count > 0)
            {
                XmlElement ele = nl[0] as XmlElement;
                return ele;
            }
            return null;
        }

        public static bool GetElementValue(XmlElement xmlRoot, string strName, out string strValue)
        {            
            strValue = "";
            if (!xmlRoot.HasChildNodes)
                return false;

            XmlNodeList nl = xmlRoot.GetElementsByTagName(strName);
            if (nl.Count > 0)
            {
                XmlElement ele = nl[0] as XmlElement;
                strValue = ele.InnerText;
                return true;
            }
            return false;

        }

        public static bool GetElementValue(XmlElement xmlRoot, string strName, out bool bValue)
        {
            string strValue = "";
            if (GetElementValue(xmlRoot, strName, out strValue))
            {
                // Only the exact text "True" gives true; any other text, such as "true" or "1",
                // gives false but still reports success.
                if (strValue == "True")
                    bValue = true;
                else
                    bValue = false;
                return true;
            }
            bValue = false;
            return false;
        }

        public static bool GetElementValue(XmlElement xmlRoot, string strName, out int nValue)
        {
            string strValue = "";
            if (GetElementValue(xmlRoot, strName, out strValue))
            {
                // When the text does not parse, control falls through and the method reports false
                // with a value of 0.
                if (int.TryParse(strValue, out nValue))
                    return true;
            }
            nValue = 0;
            return false;
        }

        public static bool GetElementValue(XmlElement xmlRoot, string strName, out float fValue)
        {
            string strValue = "";
            if (GetElementValue(xmlRoot, strName, out strValue))
            {
                if (float.TryParse(strValue, out fValue))
                    return true;
            }
            fValue = 0;
            return false;
        }


        #endregion
    }
}
