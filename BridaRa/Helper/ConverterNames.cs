/*
 * String constants that name converters, with a nested set of parameter strings. Each value
 * matches its identifier, so code that uses the constant instead of a literal keeps the spelling
 * in one place.
 */
namespace BridaRa.Helper
{
	public static class ConverterNames
	{

		public const string Int = "Int";
		public const string Visibility = "Visibility";
		public const string NativeColor = "NativeColor";
		public const string AlarmChannelImage = "AlarmChannelImage";
		public const string CommentsImage = "CommentsImage";
		public const string Degree = "Degree";
		public const string Percent = "Percent";
		public const string TimeStamp = "TimeStamp";
		public const string ChannelButton = "ChannelButton";
		public const string TitleColor = "TitleColor";
		public const string Selected = "Selected";
		public const string GraphButton = "GraphButton";
		public const string DegreeData = "DegreeData";
		public const string AlarmTextColor = "AlarmTextColor";
		public const string Title = "Title";
		public const string PointTimeStamp = "PointTimeStamp";
		public const string LoggingInterval = "LoggingInterval";
		public const string LocationList = "LocationList";
		public const string RemoveSymbol = "RemoveSymbol";




		/// <summary>
		/// A nested struct used only as a namespace for parameter strings; it has consts and no
		/// instance state.
		/// </summary>
		public struct Parms
		{
			public const string End = "End";
			public const string Prior = "Prior";
			/// <summary>
			/// These two values are lowercase, unlike every other constant here, whose value equals
			/// its identifier exactly.
			/// </summary>
			public const string True = "true";
			public const string False = "false";
			public const string Header = "Header";
			public const string AppendDegree = "AppendDegree";
			public const string RemoveTemp = "RemoveTemp";
		}




	}
}
