/*
 * Exposes the platform IOpenTokExtensionService from the DependencyService, resolved once on first
 * access. Because Lazy caches a null result too, every access throws NotImplementedException when
 * nothing is registered.
 */
using System;
using garbeRex.Patient.DependencyServices;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public class CrossOpenTokExtension
    {
        private static readonly Lazy<IOpenTokExtensionService> _implementationHolder =
            new Lazy<IOpenTokExtensionService>(
                () => DependencyService.Get<IOpenTokExtensionService>());

        public static IOpenTokExtensionService Current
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
