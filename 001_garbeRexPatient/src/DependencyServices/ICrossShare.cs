/*
 * Platform source that raises OnFileReceived when a file is shared in.
 */
using System;
using garbeRex.Patient.Models;

namespace garbeRex.Patient.DependencyServices
{
    public interface ICrossShare
    {
        event EventHandler<CrossShareEventArgs> OnFileReceived;
    }
}
