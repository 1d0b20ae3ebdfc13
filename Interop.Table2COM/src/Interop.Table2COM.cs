/*
 * Exposes a COM Manager component and its events to .NET. ManagerClass is the creatable COM class,
 * and callers use it through IManager to initialize it and obtain tables. The event provider holds
 * a weak reference to the component's connection point container. Init looks up the connection
 * point for the _IManagerEvents interface and creates the list that holds the sink helpers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
namespace Interop.Table2COM
{
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _IManagerEvents_SinkHelper : _IManagerEvents
	{
		/// <summary>
		/// Zero until a cookie value is stored.
		/// </summary>
		public int m_dwCookie;

		internal _IManagerEvents_SinkHelper()
		{
			m_dwCookie = 0;
		}
	}
	internal sealed partial class _IManagerEvents_EventProvider : _IManagerEvents_Event, IDisposable
	{
		private void Init()
		{
			IConnectionPoint connectionPoint = null;
			// The IID of the event source interface, so FindConnectionPoint asks for the same
			// interface the component exposes events on.
			Guid eventsIid = typeof(_IManagerEvents).GUID;
			((IConnectionPointContainer)this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsIid, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			// The list starts empty; sink helpers are added to it later.
			this.m_aEventSinkHelpers = new ArrayList();
		}

		/// <summary>
		/// Weak, so the provider does not keep the COM object alive. Init reads Target, so the
		/// container must still be reachable when Init runs.
		/// </summary>
		private WeakReference m_wkConnectionPointContainer;

		private ArrayList m_aEventSinkHelpers;

		private IConnectionPoint m_ConnectionPoint;

		public _IManagerEvents_EventProvider(object RCWConnectionPointContainer)
		{
			// The cast throws InvalidCastException if the object does not implement
			// IConnectionPointContainer, so bad input fails at construction.
			this.m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)RCWConnectionPointContainer, false);
		}

		public void Dispose()
		{
			// Disconnects the sinks and releases the connection point.
			this.Cleanup();
			GC.SuppressFinalize(this);
		}
	}
	[Guid("1CB32A15-7635-4A04-B628-63CDA14182D3")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	[ComImport]
	public interface IManager
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.Interface)]
		InfoZoomTable.ITable CreateNew([In] [MarshalAs(UnmanagedType.BStr)] string LicenseKey = "");

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743809)]
		void Initialize();
	}
	/// <summary>
	/// The interface names form a null-separated list that ends with a double null.
	/// </summary>
	[ComSourceInterfaces("Interop.Table2COM._IManagerEvents\0\0")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("BF76FE33-687B-49D6-9572-656DFA660710")]
	[ComImport]
	public class ManagerClass : IManager, Manager, _IManagerEvents_Event
	{
		/// <summary>
		/// These extern methods have no managed body. The runtime forwards each call to the wrapped
		/// COM object through its interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern InfoZoomTable.ITable CreateNew([In] [MarshalAs(UnmanagedType.BStr)] string LicenseKey = "");

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743809)]
		public virtual extern void Initialize();
	}
}
