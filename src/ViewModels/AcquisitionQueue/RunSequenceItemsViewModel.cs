/*
 * A node in the acquisition queue tree. A sequence node holds its samples in RunSamples, and a
 * sample node has IsThisSampleNode set. Nodes carry a tri-state check box: checking a node pushes
 * the value down to its children, and each change goes up to the parent. There the parent's state
 * is worked out again from all its children. Sequence nodes also choose an open or closed icon
 * from their expansion state and whether they have an active sample. Initialize must run after
 * children are added, because it sets the parent links that the upward updates rely on.
 */
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.Common;


namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{

    class RunSequenceItemsViewModel : DisposableViewModel
    {
        private bool? _isChecked = false;
        private RunSequenceItemsViewModel _parent;
        private bool _isExpanded;
        /// <summary>
        /// A plain property without change notification, so the view reads it only when it binds.
        /// </summary>
        private bool _isInitiallySelected;
        private string _name;
        private bool _showCheckBoxImage;
        private string _sampleStateImagePath;

        public RunSequenceItemsViewModel(string name)
        {
            _isExpanded = true;
            Name = name;
            IsThisSampleNode = false;
            HasActiveSample = false;
            IsSamplesCompleted = false;
            ShowCheckBoxImage = false;
            IsEditable = true;

            Sample = null;
            // Has no effect, because _isChecked already starts at false and SetIsChecked returns
            // early when the value is equal.
            IsChecked = false;
            SequenceId = System.Guid.Empty;
            RunSamples = new ObservableBindingList<RunSequenceItemsViewModel>();
            SampleStateImagePath = "/Resources/images/SamplePending.bmp";
            IsStdXcaliburSequence = true;
            AutoMsJobId = string.Empty;
            RowNum = 0;
            ShowInjection = true;
        }

        public int RowNum { get; set; }

        public System.Guid SequenceId { get; set; }

        public bool IsStdXcaliburSequence { get; set; }

        public string AutoMsJobId { get; set; }

        public string WorkingSequenceFullFileName { get; set; }

        public Brimerel.Xcalibur.Common.Models.SequenceData.IAcquisitionSampleStatusInfo Sample { get; set; }

        public ObservableBindingList<RunSequenceItemsViewModel> RunSamples { get; set; }

        public bool IsInitiallySelected
        {
            get { return _isInitiallySelected; }
            set { _isInitiallySelected = value; }
        }
        public string Name
        {
            get { return _name; }
            internal set { SetProperty(ref _name, value); }
        }

        public Brimerel.Xcalibur.Common.Models.Experiment.Constants.SampleRunStatus Status { get; internal set; }

        public bool IsThisSampleNode { get; internal set; }

        public bool ShowInjection { get; internal set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // The icon is computed from the incoming value before it is stored, so it does not
                // depend on the field's old value.
                RefreshSampleStateImagePath(value);
                SetProperty(ref _isExpanded, value);
            }
        }

        public void RefreshSampleStateImagePath(bool value)
        {
            // Sample nodes keep the icon they were given. Only sequence nodes switch between the
            // open and closed images.
            if (!IsThisSampleNode)
            {
                if (value)
                {
                    SampleStateImagePath = HasActiveSample ? "/Resources/images/OpenActive.bmp" : "/Resources/images/OpenReady.bmp";
                }
                else
                {
                    SampleStateImagePath = HasActiveSample ? "/Resources/images/CloseActive.bmp" : "/Resources/images/CloseReady.bmp";
                }
            }
        }

        public bool HasActiveSample { get; set; }

        public bool HasAnyCompletedSample { get; set; }

        public bool IsSamplesCompleted { get; set; }

        public bool ShowCheckBoxImage
        {
            get { return _showCheckBoxImage; }
            set { SetProperty(ref _showCheckBoxImage, value); }
        }

        public bool IsEditable { get; internal set; }

        public bool IsDeleted { get; set; }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }
        public int NumCompletedAndDeleted { get; set; }

        public string SampleStateImagePath
        {
            get { return _sampleStateImagePath; }
            set { SetProperty(ref _sampleStateImagePath, value); }
        }

        /// <summary>
        /// Walks the whole subtree recursively, making each child point back to its direct parent.
        /// </summary>
        public void Initialize()
        {
            for (int i = 0; i < RunSamples.Count; i++)
            {
                RunSamples[i]._parent = this;
                RunSamples[i].Initialize();
            }
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // A node that cannot be edited ignores every change, including one coming from its
            // parent or children. Its state can then differ from the rest of the tree.
            if (!IsEditable)
            {
                return;
            }

            if (value == _isChecked)
            {
                return;
            }
            _isChecked = value;
            // Only true or false is pushed to children. An indeterminate null, which comes from
            // VerifyCheckState, leaves the children as they are.
            if (updateChildren && _isChecked.HasValue && RunSamples != null && RunSamples.Count > 0)
            {
                int nRunSamples = RunSamples.Count;
                for (int i = 0; i < nRunSamples; i++)
                {
                    // Children are set with updateParent false, so the parent does not recompute
                    // itself once for each child while they change.
                    RunSamples[i]?.SetIsChecked(_isChecked, true, false);
                }
            }
            if (updateParent && _parent != null)
                _parent.VerifyCheckState();
            OnPropertyChanged("IsChecked");
        }

        private void VerifyCheckState()
        {
            // Gives true or false when every child agrees and null when they differ. For example,
            // children true, true, false give null, and an empty RunSamples also gives null.
            bool? state = null;
            for (int i = 0; i < RunSamples.Count; ++i)
            {
                var current = RunSamples[i].IsChecked;
                if (i == 0)
                    state = current;
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // Passing updateChildren false keeps the children's mixed values. Passing updateParent
            // true carries the result on up the tree.
            SetIsChecked(state, false, true);
        }
    }
}
