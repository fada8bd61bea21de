using System;
using System.Collections.Generic;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// The files another app shared into this one.
    /// </summary>
    public class CrossShareEventArgs : EventArgs
    {
        public List<CrossShareFile> Files { get; } = new List<CrossShareFile>();
    }
}
