// Stand-in for the camera's motorized lens: MotorizedLensSetting.xml. A set carries a MotLensControl
// (operation type, two parameters, focus region); get answers a MotLensResponse derived from it whose 4th
// child flags whether a focus region is set, followed by that region's FocusRegionCoordinatesEntry list.
using System.Xml;

namespace CameraStandIn
{
    public partial class Camera
    {
        private byte[] MotorizedLens(Call call)
        {
            if (call.Action == "get")
            {
                return Document(call.Group);
            }
            if (call.Action != "set")
            {
                return null;
            }
            XmlElement control = call.Body == null ? null : call.Body.SelectSingleNode("//MotLensControl") as XmlElement;
            if (control == null)
            {
                return Status(5, "Invalid XML Content");
            }
            XmlDocument held = m_documents[call.Group];
            XmlElement response = (XmlElement)held.SelectSingleNode("//MotLensResponse");
            foreach (string name in new[] { "motLensOpType", "motLensOpParams1", "motLensOpParams2" })
            {
                response[name].InnerText = int.Parse(control[name].InnerText).ToString();
            }
            XmlNodeList points = control.SelectNodes("FocusRegionCoordinatesList/FocusRegionCoordinatesEntry");
            if (response["motLensOpType"].InnerText == "4" && points.Count == 4)
            {
                // Operation 4 focuses on the given region: it becomes the camera's focus region (none when empty).
                XmlElement list = response["FocusRegionCoordinatesList"];
                list.RemoveAll();
                foreach (XmlNode point in points)
                {
                    list.AppendChild(held.ImportNode(point, true));
                }
                bool isSet = Number((XmlElement)points[0], "positionX") != Number((XmlElement)points[2], "positionX")
                    && Number((XmlElement)points[0], "positionY") != Number((XmlElement)points[2], "positionY");
                response["focusRegionSet"].InnerText = isSet ? "1" : "0";
            }
            Log("  lens operation {0} ({1}, {2}); focus region set {3}: {4}", response["motLensOpType"].InnerText, response["motLensOpParams1"].InnerText,
                response["motLensOpParams2"].InnerText, response["focusRegionSet"].InnerText, response["FocusRegionCoordinatesList"].OuterXml);
            return Ok();
        }
    }
}
