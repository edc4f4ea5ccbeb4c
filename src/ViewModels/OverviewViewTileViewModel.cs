/*
 * Holds the bindable text for one overview tile: a header, the value shown, and a font family and
 * size. Each setter passes its value to BaseViewModel's SetProperty together with the backing
 * field.
 */
namespace WelteNor.ViewModels
{
    public class OverviewViewTileViewModel : BaseViewModel
    {

        private string header;
        public string Header { get
            {
                return header;
            }
            set
            {
                SetProperty(ref header, value);
            }
        }

        private string valueToDisplay;
        public string ValueToDisplay {
            get
            {
                return valueToDisplay;
            }
            set
            {
                SetProperty(ref valueToDisplay, value);
            }
        }

        private string fontFamily;
        public string FontFamily {
            get
            {
                return fontFamily;
            }
            set
            {
                SetProperty(ref fontFamily, value);
            }
        }

        /// <summary>
        /// The size is kept as a string and starts at "40" until a caller sets another value.
        /// </summary>
        private string fontSize="40";
        public string FontSize {
            get
            {
                return fontSize;
            }
            set
            {
                SetProperty(ref fontSize, value);
            }
        }



    }
}
