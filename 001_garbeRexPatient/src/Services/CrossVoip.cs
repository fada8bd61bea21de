/*
 * Exposes the platform ICrossVoip from the DependencyService, resolved once on first access. It
 * throws NotImplementedException on every access when nothing is registered.
 */
using System;
using garbeRex.Patient.DependencyServices;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public class CrossVoip
    {
        private static readonly Lazy<ICrossVoip> _implementationHolder =
            new Lazy<ICrossVoip>(
                () => DependencyService.Get<ICrossVoip>());

        public static ICrossVoip Current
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
