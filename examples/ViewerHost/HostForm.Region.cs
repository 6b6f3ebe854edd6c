namespace ViewerHost
{
    public partial class HostForm
    {
        private void addRegionMenu()
        {
        }
    }
}
