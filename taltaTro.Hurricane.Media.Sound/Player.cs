/*
 * Wraps a WPF MediaElement so audio can be played from a URI string. The element is created
 * through the Hurricane UI support thread helper, and every later call to it goes through
 * InvokeDispatcherAction onto the element's dispatcher. Play replaces the element on each call,
 * and the buffering events of the new element are forwarded again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using taltaTro.Hurricane.Threading;

namespace taltaTro.Hurricane.Media.Sound
{
	public class Player
	{
		private MediaElement _mediaElement;

		public event EventHandler BufferingStarted;

		public event EventHandler BufferingFinished;

		/// <summary>
		/// Within this class, only Play and Stop set this flag. Playback reaching its end does not
		/// clear it.
		/// </summary>
		public bool IsPlaying { get; internal set; }

		public bool IsBuffering
		{
			get
			{
				return _mediaElement.IsBuffering;
			}
		}

		public double BufferingState
		{
			get
			{
				return _mediaElement.BufferingProgress;
			}
		}

		public Player()
		{
			InitializeMediaElement();
		}

		private void InitializeMediaElement()
		{
			HurricaneSupportThreadManager.DoUiSupportThreadAction(delegate
			{
				_mediaElement = new MediaElement
				{
					LoadedBehavior = MediaState.Manual,
					UnloadedBehavior = MediaState.Manual
				};

				_mediaElement.BufferingStarted += delegate(object o, RoutedEventArgs args)
				{
					// The handler is copied to a local, so an unsubscribe between the check and
					// the call cannot cause a null reference.
					var handler = BufferingStarted;
					if (handler != null) handler(o, args);
				};
				_mediaElement.BufferingEnded += delegate(object o, RoutedEventArgs args)
				{
					var handler = BufferingFinished;
					if (handler != null) handler(o, args);
				};
			});
			IsPlaying = false;
		}

		public void Play(string uri)
		{
			try
			{
				// A new element is built on every call; the previous one is closed first, so it
				// neither plays on nor raises buffering events.
				InvokeDispatcherAction(_mediaElement, delegate { _mediaElement.Close(); });
				InitializeMediaElement();
				InvokeDispatcherAction(_mediaElement, delegate { _mediaElement.Source = new Uri(uri); });
				InvokeDispatcherAction(_mediaElement, delegate { _mediaElement.Play(); });
				IsPlaying = true;
			}
			catch (Exception ex)
			{
				IsPlaying = false;
				// A malformed uri, for example, fails in new Uri and ends up here.
				throw new InvalidOperationException("An error is occured, this given uri can't be played.", ex);
			}
		}

		public static void InvokeDispatcherAction(DependencyObject dependencyObject, Action action)
		{
			if (dependencyObject == null) { return; }
			// Invoke blocks until the action has run on the element's own thread.
			dependencyObject.Dispatcher.Invoke(DispatcherPriority.Normal, action);
		}

		public bool TryPlay(string url)
		{
			try
			{
				Play(url);
				return true;
			}
			catch (Exception)
			{
				// The wrapped exception from Play is swallowed here, and IsPlaying has already
				// been reset to false.
				return false;
			}
		}

		public void Stop()
		{
			InvokeDispatcherAction(_mediaElement, () => _mediaElement.Stop());
			IsPlaying = false;
		}
	}
}
