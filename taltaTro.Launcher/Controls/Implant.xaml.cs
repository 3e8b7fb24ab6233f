/*
 * User control that shows an icon, title, version and author. Each is a dependency property whose
 * change callback copies the new value into a named child element: the image's Source or a label's
 * Content. A static callback casts the sender to Implant and forwards to an instance method.
 * Callbacks run only when a value changes, so the children keep their XAML content until a
 * property is first set.
 */
using System.Windows;
using System.Windows.Media;

namespace taltaTro.Launcher.Controls
{
	/// <summary>
	/// Interaction logic for Implant.xaml
	/// </summary>
	public partial class Implant
	{
		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// The default is null, so no callback runs until a non-null value is assigned.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register("Icon", typeof(ImageSource), typeof(Implant),
										new FrameworkPropertyMetadata(null, OnIconHasChanged));

		/// <summary>
		/// Property metadata needs a static callback, so the owning instance is recovered from
		/// sender.
		/// </summary>
		static void OnIconHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			(sender as Implant).IconHasChanged(sender, eventArgs);
		}

		void IconHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			// The registration only accepts ImageSource values, so the cast passes the value
			// through or yields null.
			var icon = eventArgs.NewValue as ImageSource;
			this._icon.Source = icon;
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(Implant),
										new FrameworkPropertyMetadata(null, OnTitleHasChanged));

		static void OnTitleHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			(sender as Implant).TitleHasChanged(sender, eventArgs);
		}

		void TitleHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			var title = eventArgs.NewValue as string;
			// A null title also clears the label, because Content is set to null.
			this._name.Content = title;
		}

		public string Version
		{
			get { return (string)GetValue(VersionProperty); }
			set { SetValue(VersionProperty, value); }
		}

		public static readonly DependencyProperty VersionProperty =
			DependencyProperty.Register("Version", typeof(string), typeof(Implant),
										new FrameworkPropertyMetadata(null, OnVersionHasChanged));

		static void OnVersionHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			(sender as Implant).VersionHasChanged(sender, eventArgs);
		}

		void VersionHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			var version = eventArgs.NewValue as string;
			this._version.Content = version;
		}

		public string Author
		{
			get { return (string)GetValue(AuthorProperty); }
			set { SetValue(AuthorProperty, value); }
		}

		public static readonly DependencyProperty AuthorProperty =
			DependencyProperty.Register("Author", typeof(string), typeof(Implant),
										new FrameworkPropertyMetadata(null, OnAuthorHasChanged));

		static void OnAuthorHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			(sender as Implant).AuthorHasChanged(sender, eventArgs);
		}

		void AuthorHasChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			var author = eventArgs.NewValue as string;
			this._author.Content = author;
		}

		/// <summary>
		/// InitializeComponent creates the named child elements the change callbacks write into.
		/// Values set from XAML where the control is used arrive after it and trigger those
		/// callbacks.
		/// </summary>
		public Implant()
		{
			InitializeComponent();
		}
	}
}
