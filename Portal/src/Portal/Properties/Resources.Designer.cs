using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Portal.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (Portal.Properties.Resources.resourceMan == null)
				{
					ResourceManager resourceManager = new ResourceManager("Portal.Properties.Resources", typeof(Portal.Properties.Resources).Assembly);
					Portal.Properties.Resources.resourceMan = resourceManager;
				}
				return Portal.Properties.Resources.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return Portal.Properties.Resources.resourceCulture;
			}
			set
			{
				Portal.Properties.Resources.resourceCulture = value;
			}
		}
	}
}
