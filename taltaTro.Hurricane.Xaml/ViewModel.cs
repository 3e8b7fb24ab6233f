namespace taltaTro.Hurricane.Xaml
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Defines an abstract ViewModel base class, for common MVVM operations.
    /// </summary>
    /// <typeparam name="TViewModelDerivation">The type of the ViewModel implementation class.</typeparam>
    /// <remarks>
    /// This ViewModel can be combined with any MVVM framework mediation pattern.
    /// </remarks>
    public abstract class ViewModel<TViewModelDerivation> : INotifyPropertyChanged
    {
        /// <summary>
        /// The INotifyPropertyChanged.PropertyChanged implementation event.
        /// </summary>
        private PropertyChangedEventHandler m_PropertyChanged;

        #region INotifyPropertyChanged Interface

        /// <summary>
        /// Hand-written accessors replace the default event storage with a lock-free update of the
        /// handler field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler initialVal;
                PropertyChangedEventHandler val = m_PropertyChanged;
                // Retries until no other thread changed the handler list between the read and the
                // swap, without taking a lock.
                do
                {
                    initialVal = val;
                    PropertyChangedEventHandler newVal = 
                        (PropertyChangedEventHandler)
                            Delegate.Combine(initialVal, value);
                    // Publishes the new list only if the field still holds the snapshot this pass
                    // started from; otherwise the returned value is the other thread's list and
                    // the loop retries on it, so no concurrent add is lost.
                    val = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, newVal, initialVal);
                }
                while (val != initialVal);
            }
            remove
            {
                PropertyChangedEventHandler initialVal;
                PropertyChangedEventHandler val = m_PropertyChanged;
                do
                {
                    initialVal = val;
                    PropertyChangedEventHandler newVal =
                        (PropertyChangedEventHandler)
                            Delegate.Remove(initialVal, value);
                    // Same compare-and-swap retry as add, so a concurrent add or remove is not
                    // overwritten.
                    val = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, newVal, initialVal);
                }
                while (val != initialVal);
            }
        }


        #endregion


        /// <summary>
        /// Notifies of a property change, using an expression analysis to determine the property name.
        /// </summary>
        /// <typeparam name="TValue">The value type of the property/expression.</typeparam>
        /// <param name="memberSelector">The ViewModel property/member selector expression.</param>
        /// <exception cref="InvalidOperationException">Cannot extract the property name.</exception>
        protected void Notify<TValue>(Expression<Func<TViewModelDerivation, TValue>> memberSelector)
        {
            Expression body = memberSelector;
            // The parameter is always a lambda, so this unwraps it to the selector body.
            if (body is LambdaExpression)
            {
                body = (body as LambdaExpression).Body;
            }
            switch (body.NodeType)
            {
                case ExpressionType.MemberAccess:
                    // Only the last member name is used: x => x.Name gives "Name", and x => x.A.B
                    // gives "B".
                    Notify((body as MemberExpression).Member.Name);
                    break;
                default:
                    // Any body other than a member access, such as a method call or a constant,
                    // has no property name to report.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Notifies of a property change.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected void Notify(string propertyName)
        {
            this.NotifyPropertyChange(propertyName);
        }

        /// <summary>
        /// Conducts the notification of the PropertyChanged implementation.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        private void NotifyPropertyChange(string propertyName)
        {
            if (m_PropertyChanged != null)
            {
                m_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
