/*
 * Lists the title of each item in NeocronNewsManager.News as a header and shows the content of the
 * item whose title equals SelectedNewsHeader. The constructor creates the default view over the
 * header collection and subscribes to its CurrentChanged before filling it. It then preselects the
 * first item's title. A null or empty news source leaves the list empty and nothing selected.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using taltaTro.Hurricane.Xaml;
using taltaTro.Launcher.NewsManagement;

namespace taltaTro.Launcher.ViewModels
{
    public class NewsViewModel : ViewModel<NewsViewModel>
    {
        private ObservableCollection<string> _newsHeader;
        private ICollectionView _newsHeaderView;
        private string _selectedNewsHeader;
        private string _newsBody;

        public ObservableCollection<string> NewsHeader
        {
            get { return _newsHeader; }
            set
            {
                _newsHeader = value; 
                Notify("NewsHeader");
            }
        }

        public string SelectedNewsHeader
        {
            get { return _selectedNewsHeader; }
            set
            {
                _selectedNewsHeader = value; 
                Notify("SelectedNewsHeader");
            }
        }

        public string NewsBody
        {
            get { return _newsBody; }
            set
            {
                _newsBody = value; 
                Notify("NewsBody");
            }
        }

        public ICollectionView NewsHeaderView
        {
            get
            {
                return _newsHeaderView;
            }
        }

        public NewsViewModel()
        {
            _newsHeader = new ObservableCollection<string>();
            _newsHeaderView = CollectionViewSource.GetDefaultView(NewsHeader);
            _newsHeaderView.CurrentChanged += NewsHeaderViewCurrentChanged;
            Initialize();

            if (NeocronNewsManager.News == null || NeocronNewsManager.News.Count() == 0)
            {
                return;
            }
            // Setting SelectedNewsHeader does not fill NewsBody by itself; that only happens in
            // the CurrentChanged handler.
            SelectedNewsHeader = NeocronNewsManager.News.FirstOrDefault().Title;
        }

        /// <summary>
        /// Looks the body up by SelectedNewsHeader rather than by the view's current item, and does
        /// not stop at the first match. With duplicate titles the last item's content wins; with no
        /// match NewsBody keeps its old value.
        /// </summary>
        private void NewsHeaderViewCurrentChanged(object sender, System.EventArgs e)
        {
            if (NeocronNewsManager.News == null)
            {
                return;
            }

            foreach (var newsItem in NeocronNewsManager.News)
            {
                if (newsItem.Title == SelectedNewsHeader)
                {
                    NewsBody = newsItem.Content;
                }
            }
        }

        private void Initialize()
        {
            if (NeocronNewsManager.News == null)
            {
                return;
            }
            foreach (var news in NeocronNewsManager.News)
            {
                NewsHeader.Add(news.Title);
            }
        }
    }
}
