using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;

namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// Row of a ListPresenter for one mark. Cells bind to its public properties by name (see the
    /// property name constants of ListPresenter); PropertyChanged lets bound cells follow changes.
    /// </summary>
    public class ListPresenterItem : TreeGridItem, INotifyPropertyChanged
    {
        private IMarkEx _markEx;
        private bool _busy;
        private bool _connected = true;

        public ListPresenterItem(IMarkEx markEx)
        {
            _markEx = markEx;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without a name every property counts as changed.
        /// </summary>
        public void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IMarkEx MarkEx
        {
            get => _markEx;
            set
            {
                _markEx = value;
                RaisePropertyChanged();
            }
        }

        public IMark Mark => MarkEx?.Mark;

        private EnumsConsts.eDatatypes? _datatype;

        /// <summary>
        /// The kind of the item's mark unless the item sets its own.
        /// </summary>
        public EnumsConsts.eDatatypes Datatype
        {
            get => _datatype ?? MarkEx?.Datatype ?? EnumsConsts.eDatatypes.None;
            protected set => _datatype = value;
        }

        public UID Uid => MarkEx == null ? UID.Empty : UID.Create(MarkEx);

        public virtual ViewModel Viewmodel => MarkEx?.Viewmodel;

        /// <summary>
        /// Set while the item loads its content; the row shows a running spinner meanwhile.
        /// </summary>
        public bool Busy
        {
            get => _busy;
            set
            {
                if (_busy == value)
                    return;
                _busy = value;
                if (Application.Instance != null)
                    Application.Instance.AsyncInvoke(() => RaisePropertyChanged(nameof(IsBlinking)));
                else
                    RaisePropertyChanged(nameof(IsBlinking));
            }
        }

        public bool IsBlinking => Busy;

        /// <summary>
        /// False once the connection behind the item is switched off or lost.
        /// </summary>
        public bool Connected
        {
            get => _connected;
            set
            {
                _connected = value;
                RaisePropertyChanged(nameof(ItemIsChecked));
                RaisePropertyChanged(nameof(ItemImage));
            }
        }

        public virtual bool ItemIsChecked => Connected;

        /// <summary>
        /// Key of the first-level tree order.
        /// </summary>
        public virtual string SortKey => Mark?.Name;

        protected virtual Image Icon => Mark == null ? null : GridImages.GetDefaultImageIfNoIconOrExt(Mark);

        public Image ItemImage => Icon;

        public virtual string NameStatus => Mark?.Name;

        /// <summary>
        /// Text of the first column.
        /// </summary>
        public string Text0 => NameStatus;
    }
}
