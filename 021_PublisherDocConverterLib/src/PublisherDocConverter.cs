using OfficeOrg;
using DocOrg;
using DrawLib;

namespace PublisherDocConverterLib
{
	public class PublisherDocConverter : DocConverter<PublisherDoc>
	{
		public PublisherDocConverter()
		{
		    
		}

		public static string FilterString
		{
			get { return "*.pub"; }
		}

		public static string FilterDescription
		{
			get { return "Publisher files"; }
		}
	}
}
