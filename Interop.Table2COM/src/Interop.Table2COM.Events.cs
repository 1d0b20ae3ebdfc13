using System.Runtime.InteropServices;

namespace Interop.Table2COM
{
	/// <summary>
	/// The manager's event source interface; its IID is the one the event provider asks the
	/// connection point container for. The manager raises no events.
	/// </summary>
	[ComImport]
	[Guid("241F2F57-1802-4239-B94B-CBC208B580EB")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	public interface _IManagerEvents
	{
	}

	/// <summary>
	/// The .NET event side of _IManagerEvents, served by _IManagerEvents_EventProvider.
	/// </summary>
	[ComEventInterface(typeof(_IManagerEvents), typeof(_IManagerEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IManagerEvents_Event
	{
	}

	/// <summary>
	/// The coclass interface: "new Manager()" creates a ManagerClass.
	/// </summary>
	[ComImport]
	[Guid("1CB32A15-7635-4A04-B628-63CDA14182D3")]
	[CoClass(typeof(ManagerClass))]
	public interface Manager : IManager, _IManagerEvents_Event
	{
	}

	internal sealed partial class _IManagerEvents_EventProvider
	{
		/// <summary>
		/// Disconnects every sink that was advised and releases the connection point.
		/// </summary>
		private void Cleanup()
		{
			if (this.m_ConnectionPoint != null)
			{
				foreach (_IManagerEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
				{
					this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
				}

				this.m_aEventSinkHelpers.Clear();
				Marshal.ReleaseComObject(this.m_ConnectionPoint);
				this.m_ConnectionPoint = null;
			}
		}
	}
}
