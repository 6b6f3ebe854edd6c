// Stand-in for the fisheye dewarp DirectShow filter (CLSID 5F1E8A58-6003-4300-BAC7-B8CF655D8C58): keeps the view,
// mount type, scale, scroll and region it is given through IDewarpProp; its output frames have the size set by
// SetOutputResolution (until then, its input's size). It does not transform pixels; it prints each setting.
using System.Drawing;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace DxPlay.Filters
{
    [Guid("5F1E8A58-6003-4300-BAC7-B8CF655D8C58")]
    public class Dewarper : DsFilter, IDewarpProp
    {
        public int View, MountType, Scale, CurrentRegion;
        public float XScroll, YScroll;
        public Size OutputResolution = Size.Empty;

        public Dewarper() : base(1, 1)
        {
            OutputPin(0).OutputSize = () => OutputResolution.IsEmpty ? Pins[0].FrameSize : OutputResolution;
        }

        /// <summary>1 (ready) once video reaches the input pin, 0 before.</summary>
        public int InitStatus
        {
            get { return Pins[0].ConnectedTo != null ? 1 : 0; }
        }

        public void GetParameters(out int param) => param = View;
        public void SetParameters(int param) => Log("SetParameters", View = param);
        public void SetOutputResolution(int width, int height) => Log("SetOutputResolution", OutputResolution = new Size(width, height));
        public void GetDwrapInitStatus(ref int param) => param = InitStatus;
        public void GetScrollValues(out float xScroll, out float yScroll)
        {
            xScroll = XScroll;
            yScroll = YScroll;
        }
        public void SetScrollValues(float xScroll, float yScroll)
        {
            XScroll = xScroll;
            YScroll = yScroll;
            Log("SetScrollValues", xScroll + ", " + yScroll);
        }
        public void GetScaleValues(out int uiScale) => uiScale = Scale;
        public void SetScaleValues(int uiScale) => Log("SetScaleValues", Scale = uiScale);
        public void GetCurrentRegion(out int xRegion) => xRegion = CurrentRegion;
        public void SetCurrentRegion(int xRegion) => Log("SetCurrentRegion", CurrentRegion = xRegion);
        public void GetMountType(out int MountType) => MountType = this.MountType;
        public void SetMountType(int MountType) => Log("SetMountType", this.MountType = MountType);

        private static void Log(string name, object value)
        {
            System.Console.WriteLine("Dewarper::" + name + "(): " + value);
        }

        /// <summary>Back to the default view: no scroll, no scale, first region.</summary>
        public void GoToHomeScreen()
        {
            XScroll = YScroll = 0;
            Scale = 0;
            CurrentRegion = 0;
        }
    }
}
