// Stand-in for CUDLR's web server component (CUDLR.Server), which cannot be had here: it opens no port (no network
// is used); commands reach the game only through a test's own call of Console.Run.
using UnityEngine;

namespace CUDLR
{
    public class Server : MonoBehaviour
    {
        public int Port = 55055;
    }
}
