/*
 * Saves and loads configuration objects as XML files named after their type, and defines the data
 * shapes for grid column settings and total columns. GetPrintSetConfig writes a default instance
 * when the file is missing, then reads it back, and SetPrintSetConfig overwrites that same file.
 * BindingListCollection lets bound controls sort and search by a property. It sorts its inner
 * List<T> in place using ObjectPropertyCompare, then raises a Reset so views reload.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Data;

namespace BaseBrivora
{
    /// <summary>
    /// 打印配置表类
    /// </summary>
    public class PrintSetConfigListCollection<T> : BindingList<T>
    {
        /// <summary>
        ///获取实例对象
        /// </summary>
        public static T GetPrintSetConfig()
        {
            // The path is the type name in upper case plus ".XML", relative to the current
            // directory. For T = AmountColumn this gives "AMOUNTCOLUMN.XML", and SetPrintSetConfig
            // uses the same path.
            string file = typeof(T).Name;
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
            StreamWriter sw;
            // On first use a default T is written, so the read below always finds a file. This
            // needs T to have a public parameterless constructor for Activator.CreateInstance<T>.
            if (!System.IO.File.Exists(file.ToUpper() + ".XML"))
            {
                sw = new System.IO.StreamWriter(file.ToUpper() + ".XML");
                //创建XmlSerializer实例对象来序列化并写入到文件中
                
                T dcsc = System.Activator.CreateInstance<T>();
               
                xs.Serialize(sw, dcsc);
                // Closing flushes the default XML and releases the file before it is opened again
                // for reading below.
                sw.Close();

            }
            System.IO.FileStream fs = new System.IO.FileStream(file.ToUpper() + ".XML",
                System.IO.FileMode.Open);
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(fs);
            // With no resolver, references to external resources in the XML are not fetched while
            // reading.
            reader.XmlResolver = null;

            T newdcsc;
            //从文件中反系列化得到对象


          try
          {
              // If deserializing throws, the finally block still closes the stream and the
              // exception reaches the caller.
              newdcsc = (T)xs.Deserialize(reader);
          }
          finally
          {
              fs.Close();
          }
          return newdcsc;


        }

         
        /// <summary>
        ///写入实例对象，返回状态
        /// </summary>
        public static int SetPrintSetConfig(T t)
        {
            // This uses the same naming rule as GetPrintSetConfig, so a later Get reads back
            // exactly what is written here.
            string file = typeof(T).Name;
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));

            //创建XmlSerializer实例对象来序列化并写入到文件中
            System.IO.StreamWriter sw = new System.IO.StreamWriter(file.ToUpper() + ".XML", false);
            // The writer was opened with append set to false, so the file is replaced rather than
            // extended. The finally block closes it even when Serialize throws.
            try
            {
                xs.Serialize(sw, t);
            }
            finally
            {
                sw.Close();
            }
            // The result is always 1; failures surface only as exceptions.
            return 1;
        }
    }


    /// <summary>
    /// DataGridView 列配置
    /// </summary>
  [XmlRoot("DataGridViewColumnSetConfig")]
    public class DataGridViewColumnSetConfig
    {
        /// <summary>
        /// This list has no XmlAttribute, so XmlSerializer writes it as a child element of the
        /// root, not as an attribute.
        /// </summary>
        BindingList<DataGridViewColumnObject> listdatagridviewcolumnobject = new BindingList<DataGridViewColumnObject>();
        public BindingList<DataGridViewColumnObject> ListDataGridViewColumnObject
        {
            set { listdatagridviewcolumnobject = value; }
            get { return listdatagridviewcolumnobject; }
        }

        /// <summary>
        /// This value is stored on its own; nothing in this class keeps it equal to the number of
        /// items in ListDataGridViewColumnObject.
        /// </summary>
        int columncount ;

       [XmlAttribute(AttributeName="ColumnCount")]
        public int ColumnCount
        {
            set { columncount = value; }
            get { return columncount; }
        }


       /// <summary>
       /// This value and CreateDate below are plain stored values; nothing here sets or updates
       /// either one.
       /// </summary>
       DateTime lasteditdate;

       [XmlAttribute(AttributeName = "LastEditDate")]
        public DateTime LastEditDate
        {
            set { lasteditdate = value; }
            get { return lasteditdate; }
        }


       DateTime createdate;

       [XmlAttribute(AttributeName = "CreateDate")]
       public DateTime CreateDate
        {
            set { createdate = value; }
            get { return createdate; }
        }

        


    }


    /// <summary>
    /// 总计列配置类
    /// </summary>
    public class AmountColumn
    {
        /// <summary>
        /// These three string fields have no attributes, so XmlSerializer writes them as child
        /// elements.
        /// </summary>
        string colname;

        public string ColName
        {
            set { colname = value; }
            get { return colname; }
        }


        string proname;

        public string ProName
        {
            set { proname = value; }
            get { return proname; }
        }  

        string dispvalue  ;

        public string DispValue
        {
            set { dispvalue = value; }
            get { return dispvalue; }
        }
    }
    
    /// <summary>
    /// Adds property-based sorting and first-match search to BindingList, which reports neither by
    /// default.
    /// </summary>
    public class BindingListCollection<T>:BindingList <T>
    {
        /// <summary>
        /// True only after a sort has reordered the inner list, and false again after
        /// RemoveSortCore.
        /// </summary>
        bool isSortCore;
        protected override bool  SupportsSortingCore
        {
            get
            {
                return true ;
            }
        }

        protected override bool IsSortedCore
        {
            get
            {
                return isSortCore;
            }
        }

        PropertyDescriptor propertyDescriptor;
        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return propertyDescriptor;
            }
        }

        ListSortDirection listSortDescription;
        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return listSortDescription;
            }
        }

        protected override bool SupportsSearchingCore
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Searching is reported as supported, so Find lands here: the index of the first item whose
        /// property equals key, or -1.
        /// </summary>
        protected override int FindCore(PropertyDescriptor prop, object key)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Equals(prop.GetValue(this[i]), key))
                    return i;
            }
            return -1;
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Items is the wrapped list; only a List<T> can be sorted here. Any other list is left
            // unordered, yet the property and direction are still recorded.
            List<T> list = Items as List<T>;
            if (list != null)
            {
                ObjectPropertyCompare<T> pc = new ObjectPropertyCompare<T>(prop, direction);
                list.Sort(pc);
                isSortCore = true;
            }
            else
            {
                isSortCore = false;
            }
            propertyDescriptor = prop;
            listSortDescription = direction;
            // The index -1 with Reset tells bound controls to reload the whole list, since many
            // positions may have changed.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            // The items keep their sorted order; only the sorted flag is cleared.
            isSortCore = false;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// This lets callers sort directly, without going through IBindingList.ApplySort.
        /// </summary>
        public void Sort(PropertyDescriptor pd, ListSortDirection lsd)
        {
            this.ApplySortCore(pd, lsd);
        }
    }

    public class ObjectPropertyCompare<T> : IComparer<T>
    {
        PropertyDescriptor property;
        ListSortDirection direction;

        public ObjectPropertyCompare(PropertyDescriptor property, ListSortDirection direction)
        {
            this.property = property;
            this.direction = direction;
        }

        #region IComparer<T> 成员

        public int Compare(T x, T y)
        {
           // The value is read by name through reflection on each item's runtime type, not through
           // the descriptor's GetValue.
           object xValue = x.GetType().GetProperty(property.Name).GetValue(x, null);
           object yValue = y.GetType().GetProperty(property.Name).GetValue(y, null);
           int returnValue;
            // A null value sorts before any other, comparable values use CompareTo, equal
            // non-comparable values give 0, and the rest compare by their string forms.
            if (xValue == null || yValue == null)
            {
                // If x is null and y is "a", this gives 0 - 1 = -1, so null comes first. Two nulls
                // give 0.
                returnValue = (xValue == null ? 0 : 1) - (yValue == null ? 0 : 1);
            }
            else if (xValue is IComparable)
            {
                returnValue = ((IComparable)xValue).CompareTo(yValue);
            }
            else if (xValue.Equals(yValue))
            {
                returnValue = 0;
            }
            else
            {
                // This branch is for non-comparable, unequal values, which compare by their
                // ToString text, for example "B" against "A" gives a positive result.
                returnValue = xValue.ToString().CompareTo(yValue.ToString());
            }

            if (direction == ListSortDirection.Ascending)
            {
                return returnValue;
            }
            else
            {
                // Descending flips the sign, so -1 becomes 1 and null values end up last.
                return returnValue * -1;
            }
        }

        /// <summary>
        /// Neither this method nor GetHashCode belongs to IComparer&lt;T&gt;; List.Sort calls only
        /// Compare.
        /// </summary>
        public bool Equals(T xWord, T yWord)
        {
            return xWord.Equals(yWord);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }


        #endregion
    }





}
