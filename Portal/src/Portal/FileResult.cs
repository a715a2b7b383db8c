/*
 * Plain data holders: FileResult carries message, result and error strings, and PDFFileClass
 * records a file's id, name and length.
 */
namespace Portal
{
    public class FileResult
    {
        public string msg { get; set; }
        public string result { get; set; }
        public string error { get; set; }
        public string ohter { get; set; }
    }

    public class PDFFileClass
    {
        public int Id { get; set; }

        public string FileName { get; set; }

        public long Length{ get; set; }

        /// <summary>
        /// Starts at -1, so DeLength reads -1 until it is assigned.
        /// </summary>
        private long _deLength = -1;

        public long DeLength
        {
            get { return _deLength; }
            set { _deLength = value; }
        }
    }
}
