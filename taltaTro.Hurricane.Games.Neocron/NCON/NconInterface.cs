/*
 * Sends chat text, a text color and info requests to a game window found by its title, and
 * collects the info replies. Outgoing messages go through SendMessage or SendRequest, which look
 * the window up on each call. Each request carries the handle of a MessagePumpHook window, so
 * replies come back to _messagePumpHook_MessageReceived, which writes them into the shared
 * _characterInformation field. RequestCharacterInformation replaces that field, requests each
 * Information value in turn and returns it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace taltaTro.Hurricane.Games.Neocron.NCON
{
	public class NconInterface : INconInterface
	{
		#region const, vars and enums
		private const string NeocronWindowTitle = @"Neocron 2 - Beyond Dome of York";

		/// <summary>
		/// Used both as the id of every outgoing message and as the filter for incoming replies.
		/// </summary>
		private const int WM_NCON = 0x4A;
		/// <summary>
		/// The dwData code tells the receiver whether the payload is text, a color or an info
		/// request.
		/// </summary>
		private const int NCON_TEXT = 101;
		private const int NCON_TEXTCOLOR = 102;
		private const int NCON_REQUESTINFOSTRING = 103;

		/// <summary>
		/// Values run from 1 for SERVER to 9 for CHARCLASS; each is sent as the request WORD and
		/// compared with the reply's Type.
		/// </summary>
		public enum Information
		{
			SERVER = 1,
			CHARNAME,
			ZONE,
			FACTION,
			RANK,
			CLANNAME,
			CLANSHORTNAME,
			CLANLEVEL,
			CHARCLASS
		};

		private MessagePumpHook _messagePumpHook;
		/// <summary>
		/// Written by the reply handler and replaced by each RequestCharacterInformation call.
		/// </summary>
		private CharacterInformation _characterInformation = new CharacterInformation();
		#endregion
		public NconInterface()
		{
			Initialize();
		}

		private void Initialize()
		{
			_messagePumpHook = new MessagePumpHook();
			_messagePumpHook.MessageReceived += _messagePumpHook_MessageReceived;
		}

		public void SendTextMessage(string textMessage)
		{
			var ndata = new NativeMethods.TEXTDATASTRUCT();
			ndata.dwData = NCON_TEXT;
			// The count includes the appended terminator, so "hi" gives cbData 3.
			ndata.cbData = textMessage.Length + 1;
			ndata.lpData = string.Format("{0}\0", textMessage);

			SendMessage(ref ndata);
		}

		public void SendTextColor(Color color)
		{
			var data = new byte[] { color.R, color.G, color.B, 255, 0 };
			var ndata = new NativeMethods.TEXTDATASTRUCT();
			ndata.dwData = NCON_TEXTCOLOR;
			// cbData covers R, G, B and 255; the trailing zero byte ends the string.
			ndata.cbData = 4;
			ndata.lpData = Encoding.Default.GetString(data);

			SendMessage(ref ndata);
		}

		public CharacterInformation RequestCharacterInformation()
		{
			_characterInformation = new CharacterInformation();
			foreach (Information info in Enum.GetValues(typeof(Information)))
			{
				Request(info);
				// Pauses 50 ms after each request, so the nine values add about 450 ms to the
				// call.
				System.Threading.Thread.Sleep(50);
			}

			return _characterInformation;
		}

		private void Request(Information information)
		{
			// The hook's window handle tells the receiver where to send its reply.
			var replyData = new NativeMethods.RequestInfoStringType()
								{
									HWND = new IntPtr(_messagePumpHook.WindowHandle),
									WORD = (int)information
								};

			var ndata = new NativeMethods.REQUESTINFORMATIONDATASTRUCT();
			ndata.dwData = NCON_REQUESTINFOSTRING;
			ndata.cbData = Marshal.SizeOf(replyData);
			// The copy in unmanaged memory stays in place until the synchronous send returns.
			ndata.lpData = Marshal.AllocHGlobal(ndata.cbData);
			try
			{
				// Passes false because the new block holds no earlier structure that would need
				// releasing.
				Marshal.StructureToPtr(replyData, ndata.lpData, false);
				SendRequest(ref ndata);
			}
			finally
			{
				Marshal.FreeHGlobal(ndata.lpData);
			}
		}

		private static void SendMessage(ref NativeMethods.TEXTDATASTRUCT copyDataStruct)
		{
			var hWnd = NativeMethods.FindWindow(null, NeocronWindowTitle);
			NativeMethods.SendMessage(hWnd, WM_NCON, 0, ref copyDataStruct);
		}

		private static void SendRequest(ref NativeMethods.REQUESTINFORMATIONDATASTRUCT copyDataStruct)
		{
			var hWnd = NativeMethods.FindWindow(null, NeocronWindowTitle);
			NativeMethods.SendMessageForRequest(hWnd, WM_NCON, 0, ref copyDataStruct);
		}

		private void _messagePumpHook_MessageReceived(Message msg)
		{
			// Any exception while reading a reply is swallowed, leaving that field as it was.
			try
			{
				if (msg.Msg != WM_NCON) return;

				// LParam points to a structure whose lpData in turn points to the answer.
				var parsedData = (NativeMethods.REQUESTINFORMATIONDATASTRUCT)Marshal.PtrToStructure(msg.LParam, typeof(NativeMethods.REQUESTINFORMATIONDATASTRUCT));

				var answer = (NativeMethods.AnswerInfoStringType)Marshal.PtrToStructure(parsedData.lpData, typeof(NativeMethods.AnswerInfoStringType));

				switch (answer.Type)
				{
					case (short)Information.SERVER:
						_characterInformation.Server = answer.Str;
						break;
					case (short)Information.CHARNAME:
						_characterInformation.Name = answer.Str;
						break;
					case (short)Information.ZONE:
						_characterInformation.Zone = answer.Str;
						break;
					case (short)Information.FACTION:
						_characterInformation.Faction = answer.Str;
						break;
					case (short)Information.RANK:
						_characterInformation.Rank = answer.Str;
						break;
					case (short)Information.CLANNAME:
						_characterInformation.ClanName = answer.Str;
						break;
					case (short)Information.CLANSHORTNAME:
						_characterInformation.ClanShortName = answer.Str;
						break;
					// CHARCLASS has no case and is dropped.
					case (short)Information.CLANLEVEL:
						_characterInformation.ClanLevel = answer.Str;
						break;

				}
			}
			catch (Exception)
			{
			}
		}
	}
}
