// Stand-in for the NGUI plug-in, which no registry serves: panels, the slider and the label that
// the scripts fill, and NGUITools.SetActive.
using UnityEngine;

public class UIPanel : MonoBehaviour {
}

public class UISlider : MonoBehaviour {
  public float sliderValue;
}

public class UILabel : MonoBehaviour {
  public string text = string.Empty;
}

public static class NGUITools {
  public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}
