/*
 * Holds a three-way user decision and a decision mode, and raises PropertyChanged only when either
 * value really changes so a bound view can refresh. Callers set Choice first and later call
 * DoSelectedAction, which raises exactly one of three parameterless events for that choice, or
 * none if the choice is still None or the event has no subscribers. Concrete subclasses supply
 * OnClose and OnExit.
 */
using System.ComponentModel;
using TotalCareSetup.Common.Utility.Interfaces;

namespace TotalCareSetup.Common.Utility
{
    /// <summary>
    /// This class handles common functionality for 
    /// most abstract yes no later classes.  It supports INotifyPropertyChanged and IExitable.  
    /// 
    /// It provides Choice and Mode properties wiith property changed notification 
    /// and defines the events called upon exit along with DoSelectedAction to call them out.
    /// 
    /// Abstract derived classes need only implement OnClose() and OnExit().
    /// </summary>

    public abstract class AbstractYesNoLater : INotifyPropertyChanged, IExitable
    {
        /// <summary>
        /// The three handler types take no arguments, so a subscriber learns which answer was
        /// chosen only from which event it joined.
        /// </summary>
        public delegate void YesSelectedHandler();
        public delegate void NoSelectedHandler();
        public delegate void LaterSelectedHandler();

        /// <summary>
        /// Abstract classes must over-ride OnClose and OnExit
        /// </summary>
        public abstract void OnClose();
        public abstract void OnExit();

        /// <summary>
        /// Choice property with property changed notification.
        /// </summary>
        public ThreeWayDecision Choice
        {
            get { return m_choice; }
            set 
            {
                // The new value is stored before the comparison, so PropertyChanged handlers
                // already read the updated Choice; assigning the current value again raises
                // nothing.
                ThreeWayDecision old = m_choice;
                m_choice = value;
                if (old != value)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("Choice"));
                }
            }
        }

        /// <summary>
        /// Mode property with property changed notification.
        /// </summary>
        public DecisionMode Mode
        {
            get { return m_mode; }
            set 
            {
                // Same pattern as Choice: store first, notify only on a real change.
                DecisionMode old = m_mode;
                m_mode = value;
                if (old != value)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("Mode"));
                }
            }
        }

        /// <summary>
        /// Event called upon exit if Yes is selected.
        /// </summary>
        public event YesSelectedHandler YesSelected;

        /// <summary>
        /// Event called upon exit if No is selected.
        /// </summary>
        public event NoSelectedHandler NoSelected;

        /// <summary>
        /// Event called upon exit if Later is selected.
        /// </summary>
        public event LaterSelectedHandler LaterSelected;

        /// <summary>
        /// Call the appropriate Selected event based upon the value of the Choice property.
        /// </summary>
        public void DoSelectedAction()
        {
            // Reads the field, not the property, and maps Yes, No and Later to their events; None
            // or any other value falls to the default branch and raises nothing.
            switch (m_choice)
            {
                case ThreeWayDecision.Yes:
                    if (YesSelected != null) YesSelected();
                    break;
                case ThreeWayDecision.No:
                    if (NoSelected != null) NoSelected();
                    break;
                case ThreeWayDecision.Later:
                    if (LaterSelected != null) LaterSelected();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Property Changed event to notify the GUI what to change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(PropertyChangedEventArgs evtArgs)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, evtArgs);
            }
        }

        /// <summary>
        /// Starting at None makes DoSelectedAction a no-op until a choice is made; the fields are
        /// protected, so a subclass writing them directly bypasses change notification.
        /// </summary>
        protected ThreeWayDecision m_choice = ThreeWayDecision.None;
        protected DecisionMode m_mode = DecisionMode.OnExit;
    }
}
