/*
 * Applies one native group state to a ListView's groups by copying an LVGROUP structure into
 * unmanaged memory for each group id and sending it to the control's window with SendMessage. The
 * public SetGroupState drives that loop, and the import and message constant serve it.
 */
namespace WelroVex
{
	#region References

	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	#endregion References

	public class FennolioGroupsListView
	{

		#region PInvokes


		[DllImport("User32.dll", EntryPoint = "SendMessage")]
		[Description("Sends the specified message to a window or windows. " +
			"The SendMessage function calls the window procedure for the specified window and does not return " +
			"until the window procedure has processed the message. To send a message and return immediately, use " +
			"the SendMessageCallback or SendNotifyMessage function. To post a message to a thread's message queue and " +
			"return immediately, use the PostMessage or PostThreadMessage function.")]
		private static extern Int32 SendMessage(IntPtr window, Int32 message, Int32 wParam, IntPtr lParam);

		/// <summary>
		/// Message id is the list-view base 0x1000 plus 147, that is 4243.
		/// </summary>
		private const int LVM_SETGROUPINFO = 0x1000 + 147; //(LVM_FIRST + 147)

		/// <summary>
		/// Returns without effect when the OS major version is below 6. Ids run from 0 through
		/// Groups.Count inclusive, so three groups produce four messages, ids 0 to 3.
		/// </summary>
		public static void SetGroupState(ListView pListView, ListViewGroupState state)
		{
			// Groups only exist on Vista or above
			if (Environment.OSVersion.Version.Major < 6)
				return;

			//see: http://msdn.microsoft.com/en-us/library/bb775497(VS.85).aspx
			for (int i = 0; i <= pListView.Groups.Count; i++)
			{
				LVGROUP group = new LVGROUP();
				group.CbSize = Marshal.SizeOf(group);
				group.State = state;
				// The mask limits the update to State, so the control ignores the other fields.
				group.Mask = ListViewGroupMask.State;
				group.IGroupId = i;

				try
				{
					// The message takes a pointer in lParam, so the struct is copied into native
					// memory and freed after the synchronous send returns.
					IntPtr ptrGroup = Marshal.AllocHGlobal(group.CbSize);
					Marshal.StructureToPtr(group, ptrGroup, true);
					SendMessage(pListView.Handle, LVM_SETGROUPINFO, i, ptrGroup);
					Marshal.FreeHGlobal(ptrGroup);
				}
				catch { }
			}

			// Repaints once, after every group id has been sent.
			pListView.Refresh();
		}

		#endregion PInvokes

		#region SetState & SetGroupState

		private delegate void CallBackSetGroupState(ListViewGroup lstvwgrp, ListViewGroupState state);

		private delegate void CallbackSetGroupString(ListViewGroup lstvwgrp, String value);


		#endregion SetState & SetGroupState
	}
}
