/*
 * Provides a generic value holder whose changes go through SetProperty, and a read-only
 * counterpart that can follow one. A ReadOnlyElement built from an Element subscribes to its
 * PropertyChanged and copies the source Value on each notification, so ForceNotify on the source
 * makes followers re-read. Dispose drops that subscription.
 */
using Privizo.Common;
using System.ComponentModel;

namespace Privizo.Core.Elements
{
    public class Element<T> : BaseElement, ICloneable<Element<T>>
    {
        private T value;

        public Element()
        {
        }

        /// <summary>
        /// Writes the field directly, so construction raises no change notification.
        /// </summary>
        public Element(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        /// <summary>
        /// The new instance holds the same value; for a reference type both refer to one object.
        /// </summary>
        public Element<T> Clone()
        {
            return new Element<T>(value);
        }

        public void ForceNotify()
        {
            RaisePropertyChanged(nameof(Value));
        }

        public override string ToString()
        {
            return $"{value}";
        }
    }

    public class ReadOnlyElement<T> : BaseElement, ICloneable<ReadOnlyElement<T>>
    {
        private readonly Element<T> sourceElement;
        private T value;

        public ReadOnlyElement()
        {
        }

        public ReadOnlyElement(T value)
        {
            this.value = value;
        }

        public ReadOnlyElement(Element<T> sourceElement)
        {
            this.sourceElement = sourceElement;
            sourceElement.PropertyChanged += Element_PropertyChanged;
            value = sourceElement.Value;
        }

        public T Value
        {
            get { return value; }
            private set { this.SetProperty(ref this.value, value); }
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sourceElement != null)
            {
                // Any notification from the source triggers a re-read, whatever property it names.
                Value = sourceElement.Value;
            }
        }

        public ReadOnlyElement<T> Clone()
        {
            // The copy is a snapshot and does not follow the source.
            return new ReadOnlyElement<T>(value);
        }

        public void Dispose()
        {
            if (sourceElement != null)
            {
                sourceElement.PropertyChanged -= Element_PropertyChanged;
            }
        }

        public override string ToString()
        {
            return $"{value}";
        }
    }
}
