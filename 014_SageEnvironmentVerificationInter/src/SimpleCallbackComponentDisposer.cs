namespace Sage.Environment.Verification.Internal
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A light-weight component object that simply disposes fields according to a supplied delegate.
    /// </summary>
    internal sealed class SimpleCallbackComponentDisposer : Component
    {
        private Action<bool> _disposeCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleCallbackComponentDisposer"/> class.
        /// </summary>
        /// <param name="disposeCallback">The delegate to invoke when <see cref="Dispose" /> is invoked.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Ok in this special case as we're using a light-weight object and not any derivatives of the object.")]
        public SimpleCallbackComponentDisposer(Action<bool> disposeCallback)
        {
            // The callback must not be null. It is first invoked at disposal, where a null one
            // would throw.
            _disposeCallback = disposeCallback;
        }

        /// <summary>
        /// Releases the unmanaged resources and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; False to just release unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base component is disposed first, then the callback gets the same flag. It runs
            // on every call, so it must cope with repeated disposal and with false from the
            // finalizer.
            base.Dispose(disposing);
            _disposeCallback.Invoke(disposing);
        }
    }
}
