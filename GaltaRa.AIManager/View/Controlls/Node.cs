/*
 * Bindable item with a title and a selection flag. Each setter raises PropertyChanged with the
 * property's name, even when the value is unchanged, so WPF bindings refresh.
 */
using System;
using System.ComponentModel;

namespace GaltaRa.AIManager.View.Controlls
{
    public class Node : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private String _title;
        private bool _isSelected;

        public Node(String title)
        {
            // Goes through the setter, but no handler can be attached yet, so nothing is raised.
            this.Title = title;
        }

        public String Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        protected void NotifyPropertyChanged(String propertyName)
        {
            // Raising is skipped when no listener is subscribed.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
