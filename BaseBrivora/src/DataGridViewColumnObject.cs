/*
 * Holds the settings of one grid column as a plain object that XmlSerializer writes and reads,
 * with each of its eight properties stored as an attribute of the element. The class has no logic:
 * every getter and setter only passes its backing field through.
 */
using System;
using System.Windows.Forms;

namespace BaseBrivora
{
    public class DataGridViewColumnObject
    {
        /// <summary>
        /// String fields start as null. XmlSerializer writes no attribute for a null string, and
        /// reading an element without that attribute leaves the field null.
        /// </summary>
        private string columnname;
        private string datagridviewname;
        private string headtext;
        /// <summary>
        /// The three flags start false, so an element read back without an IsPrint, IsVisiable or
        /// IsOut attribute keeps them false.
        /// </summary>
        private bool isprint = false;
        private bool isvisiable = false;
        private bool isout = false;

        private string fullname;
        private string valuetype;
        [System.Xml.Serialization.XmlAttribute(AttributeName="ColumnName")]
        public string ColumnName
        {
            get { return columnname; }
            set { columnname = value; }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "DataGridViewName")]
        public string DataGridViewName
        {
            get { return datagridviewname; }
            set { datagridviewname = value; }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "HeadText")]
        public string HeadText
        {
            get { return headtext; }
            set { headtext = value; }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsPrint")]
        public bool IsPrint
        {
            get { return isprint; }
            set { isprint = value; }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsVisiable")]
        public bool IsVisiable
        {
            get { return isvisiable; }
            set { isvisiable = value; }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsOut")]
        public bool IsOut
        {
            get { return isout; }
            set { isout = value; }
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "FullName")]
        public string FullName
        {
            get { return fullname; }
            set { fullname = value; }
        }

        /// <summary>
        /// This positional constructor argument sets the attribute name just as the named
        /// AttributeName form above does. The value is kept as text, not as a Type.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ValueType")]
        public string ValueType
        {
            get { return valuetype; }
            set { valuetype = value; }
        }
    }
}
