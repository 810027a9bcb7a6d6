// Stands in for the SimpleLOD plug-in's LODSwitcher: nothing is rendered here, so there are no
// levels of detail to switch; the component only keeps whether it is enabled.
using UnityEngine;

public class LODSwitcher : MonoBehaviour
{
}
