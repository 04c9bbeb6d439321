using System;
using System.Runtime.InteropServices;

namespace WelroVex
{
	/// <summary>
	/// Group states of the Win32 list view (LVGS_*), sent by FennolioGroupsListView.SetGroupState.
	/// </summary>
	[Flags]
	public enum ListViewGroupState
	{
		Normal = 0,
		Collapsed = 1,
		Hidden = 2,
		Collapsible = 8
	}

	/// <summary>
	/// Which LVGROUP fields a LVM_SETGROUPINFO message sets (LVGF_*).
	/// </summary>
	[Flags]
	public enum ListViewGroupMask
	{
		State = 0x4
	}

	/// <summary>
	/// The Win32 LVGROUP structure, laid out field by field as the list view reads it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct LVGROUP
	{
		public int CbSize;
		public ListViewGroupMask Mask;
		public IntPtr PszHeader;
		public int CchHeader;
		public IntPtr PszFooter;
		public int CchFooter;
		public int IGroupId;
		public int StateMask;
		public ListViewGroupState State;
		public int UAlign;
	}
}
