/*
 * Exposes the platform ICrossFilePicker from the Xamarin.Forms DependencyService. It is resolved
 * once, on first access, and NotImplementedException is thrown when nothing is registered.
 */
using System;
using garbeRex.Patient.DependencyServices;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public class CrossFilePicker
    {
        /// <summary>
        /// Lazy also caches a null result, so a missing registration makes every later access
        /// throw.
        /// </summary>
        private static readonly Lazy<ICrossFilePicker> _implementationHolder =
            new Lazy<ICrossFilePicker>(
                () => DependencyService.Get<ICrossFilePicker>());

        public static ICrossFilePicker Current
        {
            get
            {
                var implementation = _implementationHolder.Value;
                if (implementation == null)
                {
                    throw new NotImplementedException();
                }

                return implementation;
            }
        }
    }
}
