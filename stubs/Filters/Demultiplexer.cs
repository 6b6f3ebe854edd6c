// Stand-in for the H.264 file demultiplexer DirectShow filter (CLSID 555C90CD-D094-4672-9B26-B73BDD38FEEE):
// one input pin (from the file reader), one output pin carrying what reaches its input. It does not parse the file.
using System.Runtime.InteropServices;
using DirectShowLib;

namespace DxPlay.Filters
{
    [Guid("555C90CD-D094-4672-9B26-B73BDD38FEEE")]
    public class Demultiplexer : DsFilter
    {
        public Demultiplexer() : base(1, 1)
        {
        }
    }
}
