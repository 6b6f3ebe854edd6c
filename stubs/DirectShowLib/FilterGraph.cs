// Stand-in for DirectShowLib's FilterGraph (the DirectShow filter graph manager): keeps filters, connects pins,
// runs/pauses/stops them and queues graph events. No media flows.
using System;
using System.Collections.Generic;
using System.Threading;

namespace DirectShowLib
{
    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEvent, IBasicAudio, IMediaPosition, IMediaFilter
    {
        public const int S_OK = 0;
        public const int E_POINTER = unchecked((int)0x80004003);
        public const int E_ABORT = unchecked((int)0x80004004);
        public const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        public const int VFW_E_INVALID_DIRECTION = unchecked((int)0x80040208);
        public const int VFW_E_NOT_IN_GRAPH = unchecked((int)0x8004025F);

        private readonly Queue<EventCode> m_events = new Queue<EventCode>();

        public List<IBaseFilter> Filters { get; } = new List<IBaseFilter>();
        public FilterState State { get; private set; }
        public int Volume { get; private set; }
        public double CurrentPosition { get; private set; }
        public IReferenceClock SyncSource { get; private set; }

        #region IFilterGraph2
        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            if (pFilter == null)
                return E_POINTER;
            lock (Filters)
            {
                Filters.Add(pFilter);
            }
            if (pFilter is DsFilter)
            {
                ((DsFilter)pFilter).Graph = this;
                ((DsFilter)pFilter).SetState(State);
            }
            return S_OK;
        }

        public int RemoveFilter(IBaseFilter pFilter)
        {
            lock (Filters)
            {
                if (pFilter == null || !Filters.Remove(pFilter))
                    return VFW_E_NOT_IN_GRAPH;
            }
            foreach (IPin pin in pFilter.Pins)
            {
                if (pin.ConnectedTo != null)
                    pin.ConnectedTo.ConnectedTo = null;
                pin.ConnectedTo = null;
            }
            if (pFilter is DsFilter)
            {
                ((DsFilter)pFilter).SetState(FilterState.Stopped);
                ((DsFilter)pFilter).Graph = null;
                ((DsFilter)pFilter).Removed();
            }
            return S_OK;
        }

        public int Connect(IPin ppinOut, IPin ppinIn)
        {
            if (ppinOut == null || ppinIn == null)
                return E_POINTER;
            if (ppinOut.Direction != PinDirection.Output || ppinIn.Direction != PinDirection.Input)
                return VFW_E_INVALID_DIRECTION;
            if (!Filters.Contains(ppinOut.Filter) || !Filters.Contains(ppinIn.Filter))
                return VFW_E_NOT_IN_GRAPH;
            if (ppinOut.ConnectedTo != null || ppinIn.ConnectedTo != null)
                return VFW_E_ALREADY_CONNECTED;
            ppinOut.ConnectedTo = ppinIn;
            ppinIn.ConnectedTo = ppinOut;
            return S_OK;
        }

        /// <summary>Connects an output pin to a new default audio renderer.</summary>
        public int Render(IPin ppinOut)
        {
            if (ppinOut == null)
                return E_POINTER;
            if (ppinOut.Direction != PinDirection.Output)
                return VFW_E_INVALID_DIRECTION;
            // Always adds an audio renderer whatever the pin carries, while DirectShow's Render
            // builds a chain suited to the pin's media type.
            AudioRenderer renderer = new AudioRenderer();
            AddFilter(renderer, "Default DirectSound Device");
            int hr = Connect(ppinOut, renderer.Pins[0]);
            if (hr < 0)
                RemoveFilter(renderer);
            return hr;
        }

        public int SetDefaultSyncSource()
        {
            SyncSource = null;
            return S_OK;
        }
        #endregion

        #region IMediaControl
        public int Run()
        {
            return ChangeState(FilterState.Running);
        }

        public int Pause()
        {
            return ChangeState(FilterState.Paused);
        }

        public int Stop()
        {
            return ChangeState(FilterState.Stopped);
        }

        public int GetState(int msTimeout, out FilterState pfs)
        {
            pfs = State;
            return S_OK;
        }

        private int ChangeState(FilterState state)
        {
            State = state;
            lock (Filters)
            {
                foreach (IBaseFilter filter in Filters)
                {
                    if (filter is DsFilter)
                        ((DsFilter)filter).SetState(state);
                }
            }
            return S_OK;
        }
        #endregion

        #region IMediaEvent
        /// <summary>Queues an event for GetEvent (used by the filters, e.g. a source that lost its stream).</summary>
        public void PostEvent(EventCode code)
        {
            lock (m_events)
            {
                m_events.Enqueue(code);
                Monitor.PulseAll(m_events);
            }
        }

        /// <summary>Waits up to msTimeout (at least 50 ms so that a polling caller does not spin) for an event.</summary>
        public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
        {
            lParam1 = IntPtr.Zero;
            lParam2 = IntPtr.Zero;
            lEventCode = 0;
            lock (m_events)
            {
                if (m_events.Count == 0)
                    Monitor.Wait(m_events, Math.Max(msTimeout, 50));
                if (m_events.Count == 0)
                    return E_ABORT;
                lEventCode = m_events.Dequeue();
            }
            return S_OK;
        }

        public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2)
        {
            return S_OK;
        }
        #endregion

        #region IBasicAudio, IMediaPosition, IMediaFilter
        public int put_Volume(int lVolume)
        {
            // Any value is kept, while DirectShow's put_Volume accepts only -10000 to 0 and
            // returns E_INVALIDARG otherwise.
            Volume = lVolume;
            return S_OK;
        }

        public int get_Volume(out int plVolume)
        {
            plVolume = Volume;
            return S_OK;
        }

        public int put_CurrentPosition(double pllTime)
        {
            CurrentPosition = pllTime;
            return S_OK;
        }

        public int SetSyncSource(IReferenceClock pClock)
        {
            SyncSource = pClock;
            return S_OK;
        }
        #endregion
    }

    /// <summary>Stand-in for the default audio renderer that Render() connects: one input pin.</summary>
    public class AudioRenderer : DsFilter
    {
        public AudioRenderer() : base(1, 0)
        {
        }
    }

    /// <summary>Stand-in for the File Source (Async.) filter: Load keeps the file name; one output pin.</summary>
    public class AsyncReader : DsFilter, IFileSourceFilter
    {
        public AsyncReader() : base(0, 1)
        {
        }

        public string FileName { get; private set; }

        public int Load(string pszFileName, object pmt)
        {
            if (pszFileName == null)
                return FilterGraph.E_POINTER;
            FileName = pszFileName;
            return FilterGraph.S_OK;
        }
    }

    /// <summary>Stand-in for the ACM Wrapper (audio codec) filter: one input, one output pin.</summary>
    public class ACMWrapper : DsFilter
    {
        public ACMWrapper() : base(1, 1)
        {
        }
    }
}
