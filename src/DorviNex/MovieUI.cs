/*
 * Runs the movie gallery. Open marks the game as waiting to start, keeps the default background,
 * disables touch and rebuilds the movie pages, and the MovieIn event turns touch back on. The home
 * button sets the animator's Out flag, and from the MovieOut events OnBeforeOutComplete opens
 * HomeUI while OnOutComplete closes this screen and releases the background. A played movie's page
 * opens StoryUI for that movie.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaTra;

namespace DorviNex
{
    public class MovieUI : UIBase
    {
        public PageScroller pageScroll;
        public Button homeBtn;
        private Animator _animator;

        private void Awake()
        {
            _animator = transform.GetComponent<Animator>();

            _animator.AddCompleteEvent("MovieIn", "OnInComplete");
            _animator.AddCompleteEvent("MovieOut", "OnOutComplete");
            _animator.AddCompleteEvent("MovieOut", "OnBeforeOutComplete", -5);

            homeBtn.onClick.AddListener(OnHomeBtn);
        }

        void OnHomeBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            
            _animator.SetBool("Out", true);
        }

        void OnInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        void OnOutComplete()
        {
            Close();
        }

        void OnBeforeOutComplete()
        {
            Singleton<UIManager>.Instance.Open<HomeUI>();
        }

        public override void Open()
        {
            base.Open();

            Singleton<GameManager>.Instance.gameStatus = GameStatusType.WAITING_FOR_START;

            Singleton<UIManager>.Instance.RemainDefaultBackground(BackType.Default);
            Singleton<UIManager>.Instance.DisableUITouch();
            InitializePageScroll();
        }

        public override void Close()
        {
            base.Close();
            Singleton<UIManager>.Instance.ReleaseUseDefaultBackground();
        }

        /// <summary>
        /// The pages are bound on each Open, so movies played since the last one show in colour.
        /// </summary>
        void InitializePageScroll()
        {
            // The player's total stars are compared with each locked chapter's star requirement on
            // the grey pages.
            int curStar = Singleton<GameManager>.Instance.playerData.AllStar();

            pageScroll.BindAllPagesInContent();
            int pageCount = pageScroll.PageCount();
            int firstCanPlayIndex = 0;

            for (int i = 0; i < pageCount; i++)
            {
                var movieButton = pageScroll.GetPage(i).GetComponent<MovieButton>();
                var animator = movieButton.GetComponent<Animator>();
                animator.enabled = false;

                // Movie ids start at 1, so page i holds movie i+1.
                if (Singleton<GameManager>.Instance.playerData.IsMoviePlayedBefore(i+1))
                {
                    movieButton.InitColorButton();
                    // Removing before adding keeps a single listener per page, even though pages
                    // are bound again on every Open.
                    movieButton.RemoveClickListener(OnMovieBtn);
                    movieButton.AddClickListener(OnMovieBtn);
                    // Ends as the last played page. With movies 1 and 2 played out of three pages,
                    // the scroller starts at index 1, and with none played it starts at 0.
                    firstCanPlayIndex = i;
                       
                }
                else if(movieButton.chapterId > 0)
                {
                    // A locked chapter movie shows the current and the needed star counts, while
                    // pages without a chapter id get the plain grey button below.
                    movieButton.InitGreyButton(curStar, Singleton<GameManager>.Instance.StarNeedByChapterId(movieButton.chapterId));
                }
                else
                {
                    movieButton.InitGreyButton();
                }
            }

            pageScroll.Reinitialize(firstCanPlayIndex);
        }

        void OnMovieBtn(int chapterId, int movieId, int starNow, int starNeed)
        { 
            
            var storyUI = Singleton<UIManager>.Instance.FindUI<StoryUI>();

            // StoryUI is set up before Open, so it opens in movie mode with the clicked movie's
            // id.
            storyUI.movieId = movieId;
            storyUI.enterType = StoryEnterType.Movie;

            Singleton<UIManager>.Instance.Open<StoryUI>();
        }

    }
}
