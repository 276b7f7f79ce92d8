/*
 * One account row in the settings grids: it shows a name and, when clicked, passes that shown text
 * to its click delegate, which is cleared on destroy.
 */
using UnityEngine;
using System;
using JALVEDOR.CCMafia.UI;

public class SettingLoginItem : MonoBehaviour {
    public Action<string> delegateGetClick;
    public UILabel labelEmail;

    public void InitData(string pEmail) {
        labelEmail.text = pEmail;
    }

    void OnDestroy() {
        delegateGetClick = null;
    }

    void OnClick() {
        if (delegateGetClick != null) {
            delegateGetClick(labelEmail.text);
        }
    }
}
