/*
 * A report entry whose text colour follows its selection state. Selected items use the active grey
 * and unselected items use the inactive grey. Both properties raise change notifications so bound
 * views update.
 */
using Xamarin.Forms;
using BridaRa.Helper;

namespace BridaRa.Models
{
    public class ReportItem : BindableModel
    {
        private bool _selected;
        private Color _textColor;

        public ReportItem()
        {
            _selected = false;
            // Starts unselected, so the colour matches that state without raising any event.
            _textColor = AppStyles.LightGreyInactive;
        }

        public string Name { get; set; }

        public bool Selected {
            get { return _selected; }
            set { 
                _selected = value;
                // Setting TextColor raises its own notification first, then Selected raises its
                // notification.
                TextColor = _selected ? AppStyles.TextGreyActive : AppStyles.LightGreyInactive;
                RaisePropertyChanged(() => Selected);
            } 
        }
        public Color TextColor {
            get { return _textColor; } 
            set { 
                _textColor = value;
                RaisePropertyChanged(() => TextColor);
            }
        }
    }

}
