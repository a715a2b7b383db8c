using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace PdfToImage
{
    /// <summary>
    /// The field order and types must match the native revision structure; the strings stay as
    /// pointers until they are copied into GhostScriptRevision.
    /// </summary>
    internal struct GS_Revision
    {
        public System.IntPtr strProduct;
        public System.IntPtr strCopyright;
        public int intRevision;
        public int intRevisionDate;
    }
    
    public struct GhostScriptRevision
    {
        public string ProductInformation;
        public string CopyrightInformations;
        public int intRevision;
        public int intRevisionDate;
    }

    public delegate int StdioCallBack(IntPtr handle, IntPtr strptr, int count);

}
