// Stand-in for Tacticsoft TableView: the base class of a list cell.
using UnityEngine;

namespace Tacticsoft
{
    public class TableViewCell : MonoBehaviour { }
}
