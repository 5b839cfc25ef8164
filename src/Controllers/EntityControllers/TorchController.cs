using UnityEngine;

namespace Controllers.EntityControllers
{
    /// <summary>
    /// Marks a placed torch, so that enemies can find it and put it out.
    /// </summary>
    public class TorchController : MonoBehaviour
    {
    }
}
