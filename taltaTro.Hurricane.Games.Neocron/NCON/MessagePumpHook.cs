/*
 * Gives the program a hidden window of its own whose native handle can be handed to other
 * processes, and passes every window message it receives to subscribers before normal form
 * handling. The constructor must show the form first so that a native window exists for FindWindow
 * to locate by its unique title.
 */
namespace taltaTro.Hurricane.Games.Neocron.NCON
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    public class MessagePumpHook : Form
    {
        private readonly string _windowTitle;
        
        public event MessageReceiveEventHandler MessageReceived;

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
        }

        public int WindowHandle { get; internal set; }

        public MessagePumpHook()
            : base()
        {
            // A new GUID per instance keeps the title unique, so FindWindow matches this window
            // and not one belonging to another instance.
            _windowTitle = string.Format("taltaTro_{0}", Guid.NewGuid());
            Width = 0;
            Height = 0;
            Text = _windowTitle;
            Show();
            WindowHandle = NativeMethods.FindWindow(null, _windowTitle);
            this.Visible = false;
        }

        #region MessagePumpHook Members

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Not Required")]
        public delegate void MessageReceiveEventHandler(Message msg);

        protected override void WndProc(ref Message message)
        {
            if (MessageReceived != null)
            {
                MessageReceived(message);
            }

            base.WndProc(ref message);
        }

        #endregion
    }
}
