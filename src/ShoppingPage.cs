using UnityEngine;
using UnityEngine.UI;

public class ShoppingPage : BaseMainTabPage {

	public ScrollRect ScrollView;

	public override void OnShow() {
		ScrollView.verticalNormalizedPosition = 1; 
		base.OnShow ();
	}

}
