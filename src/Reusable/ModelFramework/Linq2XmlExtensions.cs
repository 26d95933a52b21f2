using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

/// <summary>
/// Helper methods to efficiently convert between a linq to xml structure and the file model.
/// </summary>
/// <remarks>
/// Reading in general:
/// 
/// XmlItem:            This is the XML item the extension method is called on, its mandatory and 
///                     shall not be null, otherwise the extension method will fail with a 
///                     NullReferenceException
///                 
/// name:               The XML item name which is requested, once the current XmlItem contains
///                     the requested element, the setter will be called with the found item.
///                     If name is not found, the setter will not be called. 
/// 
/// setter:             A simple method assigning the value of the found XmlItem to a file model
///                     class instance.
/// </remarks>
/// 
namespace Vector.Reusable.ModelFramework
{
    /// <summary>
    /// Each reader calls its setter only when the element or attribute is present and its value
    /// parses; otherwise the target keeps its current value.
    /// </summary>
    public static class Linq2XmlExtensions
    {
        #region XMLElement adding

        public static XElement AddElement(this XContainer parent, XName name)
        {
            XElement element = new XElement(name);
            parent.Add(element);
            return element;
        }

        /// <summary>
        /// A null value adds nothing and returns null, so callers must check the result before
        /// using it.
        /// </summary>
        public static XElement AddElement(this XContainer parent, XName name, object value)
        {
            if (value == null)
                return null;

            XElement element = new XElement(name, value);
            parent.Add(element);
            return element;
        }

        public static XElement AddElement(this XContainer parent, string name)
        {
            XElement element = new XElement(name);
            parent.Add(element);
            return element;
        }

        public static XElement AddElement(this XContainer parent, string name, object value)
        {
            if (value == null)
                return null;

            XElement element = new XElement(name, value);
            parent.Add(element);
            return element;
        }

        /// <summary>
        /// Adds one element per item, all with the same name; a null collection adds nothing.
        /// </summary>
        public static void AddElements<T_Object>(this XContainer parent, string name, IEnumerable<T_Object> collection)
        {
            if (collection == null)
                return;

            foreach (T_Object item in collection)
            {
                XElement element = new XElement(name, item);
                parent.Add(element);
            }

        }

        #endregion
        #region XMLElement reading, combined with action

        /// <summary>
        /// Runs an action if element exists.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="action">Action to run.</param>
        public static void RunOnElement(this XContainer parent, XName name, Action<XElement> action)
        {
            // Element returns only the first child with this name; later duplicates are ignored.
            XElement xmlItem = parent.Element(name);

            if (xmlItem != null)
                action(xmlItem);
        }

        /// <summary>
        /// Runs an action if element exists.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="action">Action to run.</param>
        public static void RunOnElement(this XContainer parent, string name, Action<XElement> action)
        {
            XElement xmlItem = parent.Element(name);

            if (xmlItem != null)
                action(xmlItem);
        }

        /// <summary>
        /// Runs an action if element exists.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="action">Action to run.</param>
        public static void RunOnAttribute(this XElement parent, string name, Action<XAttribute> action)
        {
            XAttribute xmlItem = parent.Attribute(name);

            if (xmlItem != null)
                action(xmlItem);
        }

        /// <summary>
        /// A missing collection element is silent; only direct children named itemName are visited.
        /// </summary>
        public static void RunOnElements(this XContainer parent, string collectionName, string itemName, Action<XElement> action)
        {
            XElement collectionXmlItem = parent.Element(collectionName);

            if (collectionXmlItem == null)
                return;

            foreach (XElement xmlItem in collectionXmlItem.Elements(itemName))
                action(xmlItem);
        }

        #endregion

        #region Reading a value from a string

        /// <summary>
        /// The integer and bool parsers use the current culture and default styles; text that does
        /// not parse leaves the setter uncalled.
        /// </summary>
        private static void TryParse(string value, Action<bool> setter)
        {
            bool value_tmp;

            if (System.Boolean.TryParse(value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<int> setter)
        {
            int value_tmp;

            if (System.Int32.TryParse(value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<long> setter)
        {
            long value_tmp;

            if (System.Int64.TryParse(value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<ulong> setter)
        {
            ulong value_tmp;

            if (System.UInt64.TryParse(value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<double> setter)
        {
            double value_tmp;

            // The double parser uses the invariant culture, so "1.5" reads the same on every
            // machine and a decimal comma is rejected.
            if (System.Double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value_tmp))
                setter(value_tmp);
        }

        /// <summary>
        /// Public, unlike the other TryParse helpers, so that ReadByteElements can call it on each
        /// element.
        /// </summary>
        public static void TryParse(this XElement xmlItem, Action<byte> setter)
        {
            byte value_tmp;

            if (System.Byte.TryParse(xmlItem.Value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<byte> setter)
        {
            byte value_tmp;

            if (System.Byte.TryParse(value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<Version> setter)
        {
            Version value_tmp;

            if (System.Version.TryParse(value, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParse(string value, Action<DateTime> setter)
        {
            DateTime value_tmp;

            // RoundtripKind keeps the UTC or local kind of ISO 8601 text such as
            // "2000-01-01T00:00:00Z" instead of converting it to local time.
            if (System.DateTime.TryParse(value, null, System.Globalization.DateTimeStyles.RoundtripKind, out value_tmp))
                setter(value_tmp);
        }

        private static void TryParseEnum<T_Object>(string value, Action<T_Object> setter) where T_Object : struct
        {
            T_Object value_tmp;
            // Enum.TryParse is case-sensitive here and also accepts numeric text, including
            // numbers that match no named member.
            if (Enum.TryParse<T_Object>(value, out value_tmp))
                setter(value_tmp);
        }
        #endregion

        #region Element Reading
        /// <summary>
        /// Returns the element value from XContainer with target type string. Empty if element or value not exist.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <returns>Element value.</returns>
        public static string ReadValue(this XContainer parent, XName name)
        {
            // The empty string is returned both for a missing element and for an empty element.
            string value = string.Empty;
            parent.ReadElement(name, (string s) => value = s);
            return value;
        }

        /// <summary>
        /// Returns the element value from XContainer with target type string. Empty if element or value not exist.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <returns>Element value.</returns>
        public static string ReadValue(this XContainer parent, string name)
        {
            string value = string.Empty;
            parent.ReadElement(name, (string s) => value = s);
            return value;
        }

        /// <summary>
        /// Read element value from XContainer with target type string.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, XName name, Action<string> setter)
        {
            // XElement.Value joins all descendant text, so nested markup is returned as plain
            // text.
            parent.RunOnElement(name, (XElement xmlItem) => setter(xmlItem.Value));
        }

        /// <summary>
        /// Read element value from XContainer with target type string.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<string> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => setter(xmlItem.Value));
        }

        /// <summary>
        /// Read element value from XContainer with target type bool.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<bool> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type int.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<int> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type long.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<long> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type ulong.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<ulong> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type Version.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<Version> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type DateTime.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadElement(this XContainer parent, string name, Action<DateTime> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type double.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadDoubleElement(this XContainer parent, string name, Action<double> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));

        }

        /// <summary>
        /// Read element value from XContainer with target type byte.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadByteElements(this XContainer parent, string name, Action<byte> setter)
        {
            // Reads every matching child, not only the first, calling the setter once per byte
            // that parses; invalid entries are skipped.
            foreach (XElement xmlItem in parent.Elements(name))
            {
                xmlItem.TryParse(setter);
            }
        }

        /// <summary>
        /// Read element value from XContainer with target type long.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadInt64Element(this XContainer parent, string name, Action<long> setter)
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParse(xmlItem.Value, setter));
        }
        /// <summary>
        /// Read element value from XContainer with target type enum.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadEnumElement<T_Object>(this XContainer parent, XName name, Action<T_Object> setter) where T_Object : struct
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParseEnum<T_Object>(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read element value from XContainer with target type enum.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadEnumElement<T_Object>(this XContainer parent, string name, Action<T_Object> setter) where T_Object : struct
        {
            parent.RunOnElement(name, (XElement xmlItem) => TryParseEnum<T_Object>(xmlItem.Value, setter));
        }

        /// <summary>
        /// Copy an element value from another XElement. Add elementName to 'parent' if element does not exist.
        /// </summary>
        /// <param name="parent">Target element.</param>
        /// <param name="elementName">Target element name.</param>
        /// <param name="sourceParent">Source element.</param>
        public static bool CopyElementValue(this XElement parent, string elementName, XElement sourceParent)
        {
            // Returns true only when the target was changed.
            if (sourceParent == null)
            {
                return false;
            }
            XElement sourceElement = sourceParent.Element(elementName);
            XElement dstElement = parent.Element(elementName);
            // A missing or empty source value never creates the target element.
            if (dstElement == null)
            {
                if (sourceElement == null)
                {
                    return false;
                }
                else if (string.IsNullOrEmpty(sourceElement.Value))
                {
                    return false;
                }
                else
                {
                    dstElement = parent.AddElement(elementName);
                    dstElement.Value = sourceElement.Value;
                    return true;
                }
            }

            // The target exists; a missing source element reads as an empty string, which clears
            // the target value but keeps the element.
            string sourceValue = string.Empty;
            sourceParent.ReadElement(elementName, (string s) => sourceValue = s);
            // The ordinal comparison is case-sensitive, so "A" to "a" counts as a change.
            if (string.CompareOrdinal(sourceValue, dstElement.Value) != 0)
            {
                dstElement.Value = sourceValue;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Copy an element value to target element. Add elementName to 'parent' if element does not exist.
        /// </summary>
        /// <param name="parent">Target element.</param>
        /// <param name="elementName">Target element name.</param>
        /// <param name="value">Source element value.</param>
        public static bool CopyElementValue(this XElement parent, string elementName, string value)
        {
            // A null value makes SetElementValue remove the element; when the element was already
            // absent this is reported as no change.
            bool valueChanged = false;
            XElement element = parent.Element(elementName);
            if (element == null)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    valueChanged = true;
                }
            }
            else
            {
                // A null value compared with an existing element counts as a change, because the
                // element is removed.
                if (string.CompareOrdinal(value, element.Value) != 0)
                {
                    valueChanged = true;
                }
            }
            parent.SetElementValue(elementName, value);
            return valueChanged;
        }
        #endregion

        #region Attribute Reading
        /// <summary>
        /// Read attribute value from XContainer.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadAttribute(this XElement parent, string name, Action<string> setter)
        {
            parent.RunOnAttribute(name, (XAttribute xmlItem) => setter(xmlItem.Value));
        }

        /// <summary>
        /// Read attribute value from XContainer.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadAttribute(this XElement parent, string elementName, string attributeName, Action<string> setter)
        {
            // Calls the setter only when both the child element and its attribute exist.
            parent.RunOnElement(elementName, delegate(XElement e)
            {
                e.RunOnAttribute(attributeName, (XAttribute xmlItem) => setter(xmlItem.Value));
            });
        }

        /// <summary>
        /// Read attribute value from XContainer.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadAttribute(this XElement parent, string name, Action<bool> setter)
        {
            parent.RunOnAttribute(name, (XAttribute xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read attribute value from XContainer.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of element.</param>
        /// <param name="setter">Assignment value to model.</param>
        public static void ReadAttribute(this XElement parent, string name, Action<int> setter)
        {
            parent.RunOnAttribute(name, (XAttribute xmlItem) => TryParse(xmlItem.Value, setter));
        }

        /// <summary>
        /// Read attribute value from XContainer with target type string. Empty if attribute not exist.
        /// </summary>
        /// <param name="element">Parent XML element.</param>
        /// <param name="name">Name of attribute.</param>
        /// <returns>Attribute value.</returns>
        public static string ReadAttribute(this XElement parent, string name)
        {
            // A missing attribute and an empty attribute both return the empty string.
            string value = string.Empty;
            parent.RunOnAttribute(name, (XAttribute xmlItem) => value = xmlItem.Value);
            return value;
        }

        #endregion
    }
}
