namespace Sage.UI.AppShell
{
	/// <summary>
	/// Represents all the possible windowing styles which different modules can have.
	/// </summary>
	internal enum WindowingStyle
	{
		/// <summary>
		/// Windowing style where each content window belong to its own appframe, 
		/// but still are docked, unfloatable, with no tab controls so they still share 
		/// the same space within the respective module window.
		/// </summary>
		SDI_SINGLE_APPFRAME,
		/// <summary>
		/// Windowing style where each content window belong to its own appframe
		/// and are standalone child windows.
		/// </summary>
		SDI_MULTIPLE_APPFRAME,
		/// <summary>
		/// Windowing style where the content windows are child tabbed windows of the module window.
		/// All the tabbed windows work with respect to a common appframe.
		/// </summary>
		MDI_TABBED_CONTENT

	}
}
