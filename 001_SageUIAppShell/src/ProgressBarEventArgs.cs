using System;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// This enumeration denotes the type of progress related event which is being fired.
    /// </summary>
    public enum ProgressActionType { Show, Increment, Decrement };
    
   
    /// <summary>
    /// This class is used to pass around the information to handle start and normal progress bar events.
    /// </summary>
    public class ProgressBarEventArgs: EventArgs
    {
		/// <summary>
		/// Progress action type.
		/// </summary>
        private ProgressActionType _type;
		/// <summary>
		/// Description for the progress being displayed.
		/// </summary>
        private string _progressDescription;
		/// <summary>
		/// Minimum value of the progress bar.
		/// </summary>
        private int _minValue;
		/// <summary>
		/// Maximum value of the progress bar.
		/// </summary>
        private int _maxValue;
		/// <summary>
		/// Steps for incrementing or decrementing progress bar.
		/// </summary>
        private int _step = 1;
		/// <summary>
		/// Hold initial value.
		/// </summary>
        private int _initialValue;

        /// <summary>
        /// Gets the progress action (Show, Increment, Decrement).
        /// </summary>
        public ProgressActionType Action
        {
            // Read-only after construction. Every value is fixed by the constructor that created
            // these args.
            get { return _type; }
        }

        /// <summary>
        /// Gets the progress description.
        /// </summary>
        public string ProgressDescription
        {
            get { return _progressDescription; }
        }

        /// <summary>
        /// Gets the min value of the progress bar.
        /// </summary>
        public int MinValue
        {
            get { return _minValue; }
        }

        /// <summary>
        /// Gets the max value of the progress bar.
        /// </summary>
        public int MaxValue
        {
            get { return _maxValue; }
        }

        /// <summary>
        /// Gets the initial value to be displayed by the progress bar.
        /// </summary>
        public int InitialValue
        {
            get { return _initialValue; }
        }

        /// <summary>
        /// Gets the step value by which the progress bat should be incremented or decremented.
        /// </summary>
        public int Step
        {
            get { return _step; }
        }
        /// <summary>
        /// This costructor is used while creating progress bar event args for increment and decrement progress actions.
        /// </summary>
        /// <param name="type">Action being specified such as increment, decrement or show.</param>
        /// <param name="progressDescription">A string desciption for the progress being displayed.</param>
        public ProgressBarEventArgs(ProgressActionType type, string progressDescription)
        {
            // Only the action and description are set here, so MinValue, MaxValue and InitialValue
            // stay 0 and Step stays 1. These args therefore carry no range and suit Increment and
            // Decrement, not Show.
            _type = type;
            // A null description is stored as is, and no check is made on it.
            _progressDescription = progressDescription;
            
        }

        /// <summary>
        /// This constructor is used while creating progress bar event args for the Show progress action type.
        /// All the parameters of this constructor should be used.
        /// </summary>
        /// <param name="type">Action being specified such as show, increment or decrement.</param>
        /// <param name="progressDescription">A string desciption for the progress being displayed.</param>
        /// <param name="minValue">Minimum value for the progress bar.</param>
        /// <param name="maxValue">Maximum value for the progress bar.</param>
        /// <param name="initialValue">initial value for the progress bar.</param>
        /// <param name="step">Step by which to increment on every increment or decrement event by which value displayed by the progress bar is changed.</param>
        public ProgressBarEventArgs(ProgressActionType type, string progressDescription, int minValue, int maxValue, int initialValue, int step)
        {
            // Values are stored without validation. Nothing here checks that minValue <=
            // initialValue <= maxValue, or that step is nonzero, so a receiver must not assume
            // either.
            _type = type;
            _progressDescription = progressDescription;
            _minValue = minValue;
            _maxValue = maxValue;
            _initialValue = initialValue;
            // A step of 0 would leave the value unchanged on every increment or decrement. A
            // negative step reverses the direction of both.
            _step = step;
        }
    }
}
