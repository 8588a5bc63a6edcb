/*
 * Gives lazy access to one ResourceManager for the embedded resources named
 * "SilentPrintWebClient.Properties.Resources" in this assembly, plus a static culture value that
 * callers can set and read.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace SilentPrintWebClient.Properties
{
	[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		/// <summary>
		/// Stays null until the Culture setter assigns it.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		private static global::System.Resources.ResourceManager resourceMan;

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// The manager is built on the first read only; later reads return the cached
				// instance.
				if (object.ReferenceEquals(Resources.resourceMan, null))
				{
					// This base name must match the embedded resource name, or resource lookups
					// fail at run time.
					global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager("SilentPrintWebClient.Properties.Resources", typeof(Resources).Assembly);
					Resources.resourceMan = resourceManager;
				}
				return global::SilentPrintWebClient.Properties.Resources.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return Resources.resourceCulture;
			}
			set
			{
				Resources.resourceCulture = value;
			}
		}
	}
}
