// Stand-in for SharpDX.DirectInput (the joystick API and the joystick itself): one joystick is always
// attached; its stick and buttons are what a caller last put in Joystick.DeviceState (centred and idle
// until then) or, where the environment variable JOYSTICK_STATE_FILE names a file, what that file holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SharpDX.DirectInput
{
    public enum DeviceType
    {
        Joystick,
    }

    public enum DeviceEnumerationFlags
    {
        AllDevices,
        AttachedOnly,
    }

    [Flags]
    public enum CooperativeLevel
    {
        Exclusive = 1,
        Background = 8,
    }

    [Flags]
    public enum DeviceObjectTypeFlags
    {
        RelativeAxis = 1,
        AbsoluteAxis = 2,
        Axis = RelativeAxis | AbsoluteAxis,
        ForceFeedbackActuator = 0x1000000,
    }

    /// <summary>
    /// Result of Acquire and Poll.
    /// </summary>
    public struct Result
    {
        public bool Failure;
    }

    public struct InputRange
    {
        public int Minimum;
        public int Maximum;

        public InputRange(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; internal set; }
    }

    public class DeviceObjectId
    {
        public DeviceObjectTypeFlags Flags { get; internal set; }
        internal int Axis;
    }

    public class DeviceObjectInstance
    {
        public DeviceObjectId ObjectId { get; internal set; }
    }

    public class ObjectProperties
    {
        private readonly Joystick joystick;
        private readonly int axis;

        internal ObjectProperties(Joystick joystick, int axis)
        {
            this.joystick = joystick;
            this.axis = axis;
        }

        public InputRange Range
        {
            get { return joystick.ranges[axis]; }
            set { joystick.ranges[axis] = value; }
        }
    }

    public class JoystickState
    {
        public const int ButtonCount = 32;

        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public bool[] Buttons { get; set; } = new bool[ButtonCount];

        internal JoystickState Copy()
        {
            return new JoystickState { X = X, Y = Y, Z = Z, Buttons = (bool[])Buttons.Clone() };
        }
    }

    public class DirectInput
    {
        // The instance guid of the one attached joystick.
        internal static readonly Guid JoystickGuid = new Guid("6a6f7973-7469-636b-0000-000000000001");

        public IList<DeviceInstance> GetDevices(DeviceType type, DeviceEnumerationFlags flags)
        {
            return new List<DeviceInstance> { new DeviceInstance { InstanceGuid = JoystickGuid } };
        }
    }

    public class Joystick
    {
        private static JoystickState deviceState = new JoystickState();

        /// <summary>
        /// The physical stick: X, Y, Z from -100 (full one way) to 100 (full the other), 0 centred, and the
        /// pressed buttons. Set by tests and tries; a copy is kept and a copy returned.
        /// </summary>
        public static JoystickState DeviceState
        {
            get { lock (typeof(Joystick)) { return deviceState.Copy(); } }
            set { lock (typeof(Joystick)) { deviceState = value.Copy(); } }
        }

        /// <summary>
        /// The type flags the axes report: AbsoluteAxis, with ForceFeedbackActuator on a force-feedback stick.
        /// </summary>
        public static DeviceObjectTypeFlags AxisFlags = DeviceObjectTypeFlags.AbsoluteAxis;

        // Reported range of the X, Y and Z axes, DirectInput's 0..65535 until set through
        // GetObjectPropertiesById(..).Range.
        internal readonly InputRange[] ranges = { new InputRange(0, 65535), new InputRange(0, 65535), new InputRange(0, 65535) };
        private bool acquired;

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            if (instanceGuid != DirectInput.JoystickGuid)
            {
                throw new ArgumentException("No such device", "instanceGuid");
            }
        }

        public void SetCooperativeLevel(Form form, CooperativeLevel level)
        {
        }

        public IList<DeviceObjectInstance> GetObjects()
        {
            List<DeviceObjectInstance> objects = new List<DeviceObjectInstance>();
            for (int axis = 0; axis < ranges.Length; axis++)
            {
                objects.Add(new DeviceObjectInstance { ObjectId = new DeviceObjectId { Flags = AxisFlags, Axis = axis } });
            }
            return objects;
        }

        public ObjectProperties GetObjectPropertiesById(DeviceObjectId objectId)
        {
            return new ObjectProperties(this, objectId.Axis);
        }

        public Result Acquire()
        {
            acquired = true;
            return new Result();
        }

        public Result Poll()
        {
            return new Result { Failure = !acquired };
        }

        /// <summary>
        /// The device state with each axis scaled from -100..100 onto its set range.
        /// </summary>
        public JoystickState GetCurrentState()
        {
            string file = Environment.GetEnvironmentVariable("JOYSTICK_STATE_FILE");
            JoystickState state = string.IsNullOrEmpty(file) ? DeviceState : ReadState(file);
            state.X = Scale(state.X, ranges[0]);
            state.Y = Scale(state.Y, ranges[1]);
            state.Z = Scale(state.Z, ranges[2]);
            return state;
        }

        /// <summary>
        /// Reads the stick from the file at each poll, as a device is read: one line "x y z" followed
        /// by the numbers of the pressed buttons (1 for the first); centred and idle while the file is
        /// absent or holds less than the three axes.
        /// </summary>
        private static JoystickState ReadState(string file)
        {
            JoystickState state = new JoystickState();
            string[] values = File.Exists(file) ? File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (values.Length >= 3)
            {
                state.X = int.Parse(values[0]);
                state.Y = int.Parse(values[1]);
                state.Z = int.Parse(values[2]);
                for (int i = 3; i < values.Length; i++)
                {
                    state.Buttons[int.Parse(values[i]) - 1] = true;
                }
            }
            return state;
        }

        private static int Scale(int value, InputRange range)
        {
            value = Math.Max(-100, Math.Min(100, value));
            return range.Minimum + (int)Math.Round((value + 100) * (long)(range.Maximum - range.Minimum) / 200.0);
        }

        public void Unacquire()
        {
            acquired = false;
        }

        public void Dispose()
        {
            acquired = false;
        }
    }
}
