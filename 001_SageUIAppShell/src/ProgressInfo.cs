using Syncfusion.Windows.Forms;


namespace Sage.UI.AppShell
{
    /// <summary>
    /// ProgressInfo class creates a dumb data class to retaining the progress bar's various parameters.     
    /// </summary>
    public class ProgressInfo
    {
		/// <summary>
		/// Description for the progress being being displayed.
		/// </summary>
        private string _description;
		/// <summary>
		/// Minimum value for the progress bar.
		/// </summary>
        private int _minValue;
		/// <summary>
		/// Maximum value for the progress bar.
		/// </summary>
        private int _maxValue;
		/// <summary>
		/// Step value by which the progress bar should be incremented or decremented.
		/// </summary>
        private int _step = 1;
		/// <summary>
		/// Current value of the progress bar.
		/// </summary>
        private int _currentValue;
		/// <summary>
		/// Whether the progress is active.
		/// </summary>
        private bool _isActive;

		/// <summary>
		/// Constructor
		/// </summary>
        public ProgressInfo()
        {
        }

        /// <summary>
        /// Gets and sets the description string.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Gets and sets minimum value.
        /// </summary>
        public int MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
            }
        }

        /// <summary>
        /// Gets and sets maximum value.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
            }
        }

        /// <summary>
        /// Gets and sets Current value.
        /// </summary>
        public int CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                // Setting CurrentValue directly does not update IsActive. The flag changes only
                // through Increment, Decrement or its own setter.
                _currentValue = value;
            }
        }

        /// <summary>
        /// Gets and sets step value.
        /// </summary>
        public int Step
        {
            get
            {
                return _step;
            }
            set
            {
                // The step is read on every Increment and Decrement call, so changing it
                // mid-progress alters all the steps that follow.
                _step = value;
            }
        }

        /// <summary>
        /// Gets and sets IsActive flag.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;            }
            set
            {
                _isActive = value;
            }
        }

        /// <summary>
        /// Handles increment progress event.
        /// </summary>
        public void Increment()
        {
            // There is no clamping, so the value can move past MaxValue. For example, with min 0,
            // max 10 and step 3, the value goes 3, 6, 9, 12 and never lands on 10.
            _currentValue += _step;
            // Only an exact match ends the progress. If the step does not divide the range evenly,
            // IsActive stays true after the value passes MaxValue.
            if (_currentValue == _maxValue)
            {
                // Reaching MaxValue through Increment is what marks the progress as finished.
                // Nothing here resets CurrentValue afterwards.
                _isActive = false;
            }
        }

        /// <summary>
        /// Handles decrement progress event.
        /// </summary>
        public void Decrement()
        {
            // There is no clamping here either, so the value can drop below MinValue. For example,
            // with min 0, current 5 and step 2, the value goes 3, 1, -1 and never equals 0.
            _currentValue -= _step;
            // Like Increment, this compares for exact equality with MinValue, so stepping past the
            // bound leaves IsActive unchanged.
            if (_currentValue == _minValue)
            {
                _isActive = false;
            }
        }
    }
}
