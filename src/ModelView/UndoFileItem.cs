/*
 * One undo entry pairing a current file path with the path it should go back to; each property
 * change is announced for binding.
 */
#region USING DIRECTIVES

using System;
using System.ComponentModel;

#endregion

namespace SharpF2.ModelView
{
    public class UndoFileItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising when no binding is listening.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Fields

        private string inputFilePath;
        private string outputFilePath;

        #endregion

        #region Constructors

        /// <summary>
        /// Setting through the properties raises change events during construction too, though
        /// nothing is subscribed yet.
        /// </summary>
        public UndoFileItem(string inputFilePath, string outputFilePath)
        {
            InputFilePath = inputFilePath;
            OutputFilePath = outputFilePath;
        }

        #endregion

        #region Properties

        public string InputFilePath
        {
            get
            {
                return inputFilePath;
            }
            set
            {
                inputFilePath = value;
                // The announced name must match the property name exactly or bound cells won't
                // refresh.
                NotifyPropertyChanged("InputFilePath");
            }
        }

        public string OutputFilePath
        {
            get
            {
                return outputFilePath;
            }
            set
            {
                outputFilePath = value;
                // Same rule as InputFilePath: the string must match the property name.
                NotifyPropertyChanged("OutputFilePath");
            }
        }

        #endregion
    }
}
