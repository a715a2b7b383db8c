using System.CodeDom.Compiler;
using System.Web.Services;

namespace Portal.DocAttachedService
{
	[GeneratedCode("System.Web.Services", "4.7.2556.0")]
	public delegate void UpdatePCNOCompletedEventHandler(object sender, UpdatePCNOCompletedEventArgs e);
}
