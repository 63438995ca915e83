/*
 * Supplies a carousel with its pages and the current slide position. The constructor calls
 * SetupData, which fills a new ObservableCollection with 500 ArticleHtml items, each with Id "6",
 * and then assigns it to Pages in one step. Position raises a change notification through
 * SetProperty, so a bound view can follow the current slide.
 */
using System.Threading.Tasks;
using BRINOFEN.Base.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Events;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Services.Interfaces;
using Prism.Mvvm;

namespace BRINOFEN.Base.ViewModels
{
    public class CarouselContentViewModel : BindableBase
    {
        int position;

        public CarouselContentViewModel()
        {
            SetupData();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public int Position { get { return position; } set { SetProperty(ref position, value); } }

        public ObservableCollection<NodeBase> Pages { get; set; }


        public async Task SetupData()
        {
            var pages = new ObservableCollection<NodeBase>();

            for (int i = 0; i < 500; i++)
            {
                pages.Add(new ArticleHtml() { Id = "6" });
            }

            // Pages raises no change notification of its own. SetupData contains no await, so it
            // runs to the end inside the constructor, and the filled collection is in place before
            // any binding reads Pages.
            Pages = pages;
        }
    }
}
