/*
 * Exposes the platform ICrossShare from the DependencyService, resolved lazily on first access.
 * When it is unregistered, the cached null makes every access throw NotImplementedException.
 */
using System;
using garbeRex.Patient.DependencyServices;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public class CrossShare
    {
        private static readonly Lazy<ICrossShare> _implementationHolder =
            new Lazy<ICrossShare>(
                () => DependencyService.Get<ICrossShare>());

        public static ICrossShare Current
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
