// Stands in for the Standard Assets' fog image effect (UnityStandardAssets.ImageEffects.GlobalFog):
// nothing is rendered here; the component only keeps whether it is enabled.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour
    {
    }
}
