/*
 * Carries one attachment record across the web service boundary; WebAttached.Add copies each of
 * these ten properties, one by one, into a DAL.DocAttached before storing it.
 */
using System;

namespace DocAttachedService
{
    /// <summary>
    /// 预录入附件(服务传输用)
    /// </summary>
    public class ServiceDocAttached
    {
        public string CustomsCode { get; set; }
        public string EntryId { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public string CreatePerson { get; set; }
        public DateTime CreateTime { get; set; }
        public string State { get; set; }
        public string CompanyCode { get; set; }
        public string CreateCode { get; set; }
    }
}
