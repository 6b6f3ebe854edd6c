// Stand-in for the ffdshow control library (FFDShowAPI): reads and writes the integer parameters of a
// running ffdshow decoder. Here the decoders are the decoder stand-ins of stubs/Filters, which register
// their parameter dictionaries below.
using System.Collections.Generic;

namespace FFDShowAPI
{
    /// <summary>
    /// Parameter ids, as the viewer uses them: 701 is written with the resize on/off value, 728 with the
    /// resize mode, and 702/705 are read back as the output frame width/height. IDFF_flip and IDFF_mirror
    /// turn the vertical flip and the horizontal mirror on (1) or off (0).
    /// </summary>
    public class FFDShowConstants
    {
        public enum FFDShowDataId
        {
            IDFF_resizeX = 701,
            IDFF_dlgOutX = 702,
            IDFF_dlgOutY = 705,
            IDFF_isResizeAllowed = 728,
            IDFF_flip = 750,
            IDFF_mirror = 751,
        }
    }

    public class FFDShowAPI
    {
        #region Decoder registry
        // Registry of running decoders (for the decoder stand-in): a decoder calls
        // FFDShowAPI.registerDecoder(parameters) when it is created and FFDShowAPI.unregisterDecoder(parameters)
        // when it is removed. parameters maps (int)FFDShowDataId to its value; this library reads and writes it
        // under lock (parameters), so the decoder reads it under the same lock. A missing key reads as 0.
        private static readonly List<IDictionary<int, int>> decoders = new List<IDictionary<int, int>>();

        public static void registerDecoder(IDictionary<int, int> parameters)
        {
            lock (decoders)
            {
                if (!decoders.Contains(parameters))
                {
                    decoders.Add(parameters);
                }
            }
        }

        public static void unregisterDecoder(IDictionary<int, int> parameters)
        {
            lock (decoders)
            {
                decoders.Remove(parameters);
            }
        }

        /// <summary>
        /// The parameter dictionaries of the running decoders, oldest first.
        /// </summary>
        public static List<IDictionary<int, int>> getFFDShowInstances()
        {
            lock (decoders)
            {
                return new List<IDictionary<int, int>>(decoders);
            }
        }
        #endregion

        private readonly IDictionary<int, int> parameters;

        /// <summary>
        /// Attaches to the first running decoder, if any.
        /// </summary>
        public FFDShowAPI()
        {
            List<IDictionary<int, int>> running = getFFDShowInstances();
            parameters = running.Count > 0 ? running[0] : null;
        }

        /// <summary>
        /// True while the decoder this instance attached to is still running.
        /// </summary>
        public bool checkFFDShowActive()
        {
            lock (decoders)
            {
                return parameters != null && decoders.Contains(parameters);
            }
        }

        public void setIntParam(FFDShowConstants.FFDShowDataId id, int value)
        {
            if (parameters != null)
            {
                lock (parameters)
                {
                    parameters[(int)id] = value;
                }
                System.Console.WriteLine("FFDShowAPI::setIntParam(): " + id + " = " + value);
            }
        }

        public int getIntParam(FFDShowConstants.FFDShowDataId id)
        {
            int value = 0;
            if (parameters != null)
            {
                lock (parameters)
                {
                    parameters.TryGetValue((int)id, out value);
                }
            }
            return value;
        }

        /// <summary>
        /// Sets the resize mode parameter, paired as the viewer pairs them: true gives mode 0, false mode 1.
        /// </summary>
        public bool ResizeModeFreeResize
        {
            set
            {
                setIntParam(FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed, value ? 0 : 1);
            }
        }
    }
}
