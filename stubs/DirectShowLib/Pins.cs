// Stand-in for DirectShowLib (managed DirectShow interop library): pins, DsFindPin, and a filter base class
// (plumbing shared by the stand-in filters: pins, graph and run state).
using System;
using System.Drawing;

namespace DirectShowLib
{
    /// <summary>
    /// A pin. An output pin carries the frame size/rate its filter gives it (OutputSize/OutputRate),
    /// otherwise the ones reaching the filter's first input pin; an input pin carries what its peer carries.
    /// </summary>
    public class Pin : IPin
    {
        public Func<Size> OutputSize;
        public Func<int> OutputRate;

        public Pin(IBaseFilter filter, PinDirection direction)
        {
            Filter = filter;
            Direction = direction;
        }

        public PinDirection Direction { get; private set; }
        public IBaseFilter Filter { get; private set; }
        public IPin ConnectedTo { get; set; }

        public Size FrameSize
        {
            get
            {
                if (Direction == PinDirection.Input)
                    return ConnectedTo == null ? Size.Empty : ConnectedTo.FrameSize;
                if (OutputSize != null)
                    return OutputSize();
                IPin input = DsFindPin.ByDirection(Filter, PinDirection.Input, 0);
                return input == null ? Size.Empty : input.FrameSize;
            }
        }

        public int FrameRate
        {
            get
            {
                if (Direction == PinDirection.Input)
                    return ConnectedTo == null ? 0 : ConnectedTo.FrameRate;
                if (OutputRate != null)
                    return OutputRate();
                IPin input = DsFindPin.ByDirection(Filter, PinDirection.Input, 0);
                return input == null ? 0 : input.FrameRate;
            }
        }
    }

    public static class DsFindPin
    {
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            if (vSource == null || vSource.Pins == null)
                return null;
            foreach (IPin pin in vSource.Pins)
            {
                if (pin.Direction == vDir && iIndex-- == 0)
                    return pin;
            }
            return null;
        }
    }

    /// <summary>
    /// Base of the stand-in filters: its pins, the graph it was added to and the graph's run state.
    /// </summary>
    public abstract class DsFilter : IBaseFilter
    {
        private DateTime m_runStart;
        private TimeSpan m_runBefore;

        protected DsFilter(int inputs, int outputs)
        {
            Pins = new IPin[inputs + outputs];
            for (int i = 0; i < Pins.Length; i++)
                Pins[i] = new Pin(this, i < inputs ? PinDirection.Input : PinDirection.Output);
        }

        public IPin[] Pins { get; protected set; }
        public FilterGraph Graph { get; internal set; }
        public FilterState State { get; private set; }

        /// <summary>Time spent running since the graph first ran.</summary>
        public TimeSpan RunningTime
        {
            get { return State == FilterState.Running ? m_runBefore + (DateTime.Now - m_runStart) : m_runBefore; }
        }

        public Pin OutputPin(int index)
        {
            return (Pin)DsFindPin.ByDirection(this, PinDirection.Output, index);
        }

        /// <summary>Called when the graph removes the filter.</summary>
        protected internal virtual void Removed()
        {
        }

        protected internal virtual void SetState(FilterState state)
        {
            if (State == FilterState.Running && state != FilterState.Running)
                m_runBefore += DateTime.Now - m_runStart;
            if (state == FilterState.Running && State != FilterState.Running)
                m_runStart = DateTime.Now;
            if (state == FilterState.Stopped)
                m_runBefore = TimeSpan.Zero;
            State = state;
        }
    }
}
