using System;

using Android.App;
using Android.Runtime;

namespace CalroLix.Droid
{
    [Application(Debuggable = false)]
    internal class MainApplication
    {
        /// <summary>
        /// Xamarin needs this (IntPtr, JniHandleOwnership) constructor to wrap the Java-side
        /// object.
        /// </summary>
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }
    }
}
