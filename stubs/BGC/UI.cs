// Stand-in for the maker's BGC.UI library: the modal dialog and the panel base class.
// The dialog is kept open until a host answers it, which calls its callback.
using System;
using UnityEngine;

namespace BGC.UI.Dialogs
{
	public static class ModalDialog
	{
		public enum Mode
		{
			Accept,
			Modal,
			Alert,
			Confirm,
		}

		public enum Response
		{
			Ok,
			Cancel,
			No,
			Yes,
		}

		public static bool IsOpen { get; private set; }
		public static Mode OpenMode { get; private set; }
		public static string Title { get; private set; }
		public static string Body { get; private set; }
		private static Action<Response> callback;

		public static void ShowSimpleModal(Mode mode, string title, string body, Action<Response> callback = null)
		{
			IsOpen = true;
			OpenMode = mode;
			Title = title;
			Body = body;
			ModalDialog.callback = callback;
		}

		/// <summary>Closes the open dialog with the given answer.</summary>
		public static void Answer(Response response)
		{
			Action<Response> answered = callback;
			IsOpen = false;
			callback = null;
			answered?.Invoke(response);
		}
	}
}

namespace BGC.UI.Panels
{
	public abstract class ModePanel : MonoBehaviour
	{
		public abstract void FocusAcquired();
		public abstract void FocusLost();
	}
}
