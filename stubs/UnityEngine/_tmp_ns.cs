namespace UnityEngine.UI { internal class TmpNs2 { } }
