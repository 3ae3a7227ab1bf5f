using UnityEngine;

/// <summary>
/// Создание графических элементов типа Тайл.
/// т.е фон в плоских 2D играх, дополняется автоматически без артефактов и размерности!
/// </summary>
public class TileBuilder : MonoBehaviour
{
	/// <summary>
	/// Тайл для repeat.
	/// </summary>
	public GameObject tileInstance;
	
	public bool fillWidth;
	
	void Awake()
	{
		//---------- объект для построения и получение его имени
		if (this.tileInstance == null)
		{
			this.tileInstance = gameObject.FindChild("tileItem");
		}
		if (this.tileInstance == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogError(string.Concat(gameObject.name, " component TileBuilder say tileInstance is null"));
			}
		}
		
		string tileName = tileInstance.gameObject.name;
		
		// заполнение только по ширине
		if (!fillWidth)
		{
			float h = tileInstance.GetComponent<Renderer>().bounds.size.y;
			float halfHeight = 0.5f * h;
			Vector3 posHolder = tileInstance.transform.localPosition;
			
			// кол-во
			int countExtrude = (int)(0.5f + 2f * MgCommonUtils.baseOrtographicSizeToUI/ h);
			posHolder.y = MgCommonUtils.baseOrtographicSizeToUI - halfHeight;
		
			for(int i=0; i<countExtrude; i++)
			{
				GameObject newTile = GameObject.Instantiate(tileInstance, tileInstance.transform.localPosition, Quaternion.identity) as GameObject;
				newTile.name = string.Concat(tileName, i);
				newTile.transform.parent = gameObject.transform;
				newTile.transform.localPosition = posHolder;
				posHolder.y -= h;
			}
		}
		
		GameObject.Destroy(tileInstance);
		tileInstance = gameObject.FindChild(string.Concat(tileName, 0));   
	}
}
