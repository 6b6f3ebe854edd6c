/*
 * Reads a DirectInput joystick and turns its axes and buttons into pan, tilt, zoom and
 * button-press state that other code polls through the public fields. CreateDevice must run first:
 * it opens the first attached joystick that can be bound to a hidden form, scales its axes to
 * -100..100 and acquires it, and ReleaseDevice undoes all of this. Each ReadImmediateData call
 * polls the device into state and then runs UpdateUI. UpdateUI compares the reading with the
 * stored x, y and z, raises the pan, tilt, zoom and button flags, and clears isJoyStickRequestSend
 * whenever something new should be sent.
 */
using SharpDX.DirectInput;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DxPlay.Business
{
    public class PanTiltZoomJoyStick
    {
        public Joystick joystick;
        public bool isJoystick;
        public bool isZoom;
        public bool isPan;
        public bool isTilt;
        public bool isJoyStickRequestSend;
        public bool isJoyStickRequestSendPT;
        public bool isButtonClick;
        /// <summary>
        /// Last axis values stored by UpdateUI, on the -100..100 range set in CreateDevice, against
        /// which each new reading is compared to detect change.
        /// </summary>
        public int x;
        public int y;
        public int z;
        /// <summary>
        /// One-based index of the lowest-numbered pressed button; it is left unchanged after the
        /// button is released.
        /// </summary>
        public int ButtonID;
        /// <summary>
        /// Set to 1 when an axis or button returns to rest so the release gets sent, and reset to 0
        /// only in the branch where zoom stays idle.
        /// </summary>
        public int sendReq;
        /// <summary>
        /// Hidden window that owns the device's cooperative level; it lives as long as the joystick
        /// and is closed in ReleaseDevice.
        /// </summary>
        Form frm;
        public JoystickState state = new JoystickState();

        /// <summary>
        /// Returns false when no attached joystick could be opened; on true the device is acquired
        /// and ready for ReadImmediateData.
        /// </summary>
        public bool CreateDevice()
        {
            // Make sure there's a joystick
            DirectInput directInput = new DirectInput();

            // Find a Joystick Guid
            var joystickGuid = Guid.Empty;


            if (joystickGuid == Guid.Empty)
            {
                foreach (var deviceInstance in directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices))
                {
                    joystickGuid = deviceInstance.InstanceGuid;
                }
            }

            // Instantiate the joystick

            foreach (var deviceInstance in directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AttachedOnly))
            {
                // A device that throws while opening is skipped and the next attached one is
                // tried; the first success ends the loop.
                try
                {
                    joystick = new Joystick(directInput, deviceInstance.InstanceGuid);
                    frm = new Form();
                    // Background lets input be read while the window has no focus; the form is
                    // shown at zero opacity and then hidden, so it gets a window handle without
                    // appearing.
                    joystick.SetCooperativeLevel(frm, CooperativeLevel.Background | CooperativeLevel.Exclusive);
                    frm.Opacity = 0;
                    frm.Show();
                    frm.Visible = false;
                    break; //if load success break
                }
                catch (Exception) { }
            }
            if (joystick == null)
            {
                return false;
            }

            // Detect all axis and set the range to -100 100.
            foreach (var deviceObject in joystick.GetObjects())
            {
                var flags = deviceObject.ObjectId.Flags;
                if ((flags & DeviceObjectTypeFlags.Axis) != 0)
                {
                    var prop = joystick.GetObjectPropertiesById(deviceObject.ObjectId);

                    if (prop != null)
                    {
                        try
                        {
                            // The ±10 dead zone in UpdateUI is measured on this range; an axis
                            // that refuses it keeps its default range.
                            prop.Range = new InputRange(-100, 100);
                        }
                        catch (Exception) { }

                    }
                }
            }


            // Acquire the joystick
            joystick.Acquire();
            return true;

        }

        /// <summary>
        /// Can be called more than once or before CreateDevice, since every step checks for null.
        /// </summary>
        public void ReleaseDevice()
        {
            if (joystick != null)
            {
                joystick.Unacquire();
                joystick.Dispose();
            }
            joystick = null;
            frm?.Close();
            frm?.Dispose();
            frm = null;
        }

        /// <summary>
        /// Acquire is repeated on each call so a device that lost acquisition is picked up again;
        /// any failure, including a null joystick, ends the call quietly and leaves state and the
        /// flags unchanged.
        /// </summary>
        public void ReadImmediateData()
        {
            try
            {
                // Acquire the joystick
                var result = joystick.Acquire();
                if (result.Failure)
                    return;

                // Poll events from joystick
                result = joystick.Poll();
                if (result.Failure)
                    return;

                // Get the state of the joystick
                state = joystick.GetCurrentState();


                UpdateUI();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// isJoyStickRequestSend false means a value changed and a new command should be sent;
        /// the poller sets it true once it has sent one.
        /// </summary>
        public void UpdateUI()
        {
            // Readings within ±10 count as rest. Example: Z reads 50 twice, so z becomes 50 and
            // the flag is cleared, then set again on the unchanged second read. Z then falls to 5,
            // so z becomes 5, isZoom and the flag are cleared and sendReq becomes 1 once.
            if (state.Z > 10 || state.Z < -10) // Zoom Works 
            {
                isZoom = true;
                if (state.Z != z)
                {
                    z = state.Z;
                    isJoyStickRequestSend = false;

                }
                else
                {
                    // Zoom is checked first, so a tilt, pan or button change later in the same
                    // call can still clear the flag set here.
                    isJoyStickRequestSend = true;
                }
            }
            else if (isZoom == true)
            {
                z = state.Z;
                isZoom = false;
                isJoyStickRequestSend = false;
                sendReq = 1;
            }
            else
            {
                z = state.Z;
                sendReq = 0;
            }
            if (state.Y < -10 || state.Y > 10)  // Tilt Works
            {
                isJoystick = true;
                isTilt = true;
                if (state.Y != y)
                {
                    y = state.Y;
                    isJoyStickRequestSend = false;
                }
            }
            else
            {
                y = state.Y;
                isJoystick = false;

                if (isTilt == true)
                {
                    isTilt = false;
                    isJoyStickRequestSend = false;
                    sendReq = 1;
                }
            }
            if (state.X < -10 || state.X > 10)  // Pan Works
            {
                isJoystick = true;
                isPan = true;
                if (state.X != x)
                {

                    x = state.X;
                    isJoyStickRequestSend = false;
                }
                else
                {
                    // An unchanged pan keeps isJoystick true only while tilt, set just above, is
                    // active.
                    if (!isTilt)
                    {
                        isJoystick = false;
                    }

                }
            }
            else
            {
                x = state.X;
                if (isPan == true)
                {
                    isPan = false;
                    isJoyStickRequestSend = false;
                    sendReq = 1;
                }
            }

            int i = 0;
            bool[] buttons = state.Buttons;

            // The loop stops at the first pressed button, so the lowest one wins: a press at index
            // 2 gives ButtonID 3. An empty array leaves the click state untouched.
            foreach (bool button in buttons)
            {
                if (button)
                {
                    isButtonClick = true;
                    ButtonID = i + 1;
                    isJoyStickRequestSend = false;
                    break;
                }
                else
                {
                    // A release is seen when a remembered click finds no pressed button up to the
                    // last one.
                    if (isButtonClick && i == buttons.Length - 1)
                    {
                        isButtonClick = false;
                        isJoyStickRequestSend = false;

                        sendReq = 1;
                    }

                }
                i++;

            }
        }
    }
}
