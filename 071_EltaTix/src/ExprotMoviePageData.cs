/*
 * Page index carried by each row of the movie-export page list.
 */
using SylaTec;

namespace EltaTix
{
    public class ExprotMoviePageData : SelectedLoopData
    {
        public int Index;
    }
}
