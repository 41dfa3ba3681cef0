/*
 * Serializable list of key and value entries that ProgressState writes and reads through the save
 * service.
 */
using System.Collections.Generic;

namespace Core.Providers.ProgressState
{
    [System.Serializable]
    public class ProgressData
    {
        public List<StateEntry> states = new List<StateEntry>();
    }
}
