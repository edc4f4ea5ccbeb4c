using WelteNor.Models;

namespace WelteNor.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Item Item { get; set; }
        public ItemDetailViewModel(Item item = null)
        {
            // Title stays null when no item is given.
            Title = item?.Text;
            Item = item;
        }
    }
}
