/*
 * Declares an abstract packet exchange in which subclasses supply start, restart and stop, while
 * send and receive do nothing by default.
 */
namespace TalsaRa
{
	using System.Windows.Forms;
	using System.Resources;
	using System.Timers;
	using System.Management;

	using ConfigOrg;
	using DocOrg;
	using ToolkitLib;
	using MailOrg;
	using ScanLib;
	using DrawLib;
	using MathLib;

	using WeifenLuo.WinFormsUI.Docking;
	using DockPanelSuite = WeifenLuo.WinFormsUI.Docking;

	public abstract class PacketManager
	{
		protected PacketManager()
		{
		}

		/// <summary>
		/// Nothing in this class raises these events, so notifications come only from subclass
		/// code.
		/// </summary>
		public virtual event PacketEventHandler Started;

		public virtual event PacketEventHandler Stopped;

		public virtual event PacketEventHandler Received;

		public virtual event PacketEventHandler Sent;

		public abstract void Start();

		public abstract void Restart();

		public abstract void Stop();

		public virtual void Send(PacketItem[] packet)
		{
		}

		public virtual PacketItem[] Receive()
		{
			// Without an override, callers get null rather than an empty array and must check for
			// it.
			return null;
		}
	}
}
