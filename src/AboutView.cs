using UnityEngine;
using System.Collections;

public class AboutView : BaseView 
{

	#if NGUI_2_7_0_OR_NEWER
	public GameObject prefabDeveloper;
	public GameObject listDevelopers;
	public UIScrollView scrollView;
	public UICenterOnChild centerOnChild;
	
	private bool isDrag;
	private float startWait;
	private float speed = 110.0f;
	public float scrollSpeed = 0.5f;
	private float lastPoint = -4038.0f;
	private bool isStart = false;
	#endif
	
	#if NGUI_2_7_0_OR_NEWER
	private Vector3 contentShift;
	private float startBoundSize;
	#endif

	// Use this for initialization
    private void Start()
    {
		
		#if NGUI_2_7_0_OR_NEWER
		for( int i = InfoSettings.Instance.developerInfo.Count-1; i >= 0; i-- ){
			NGUITools.AddChild(listDevelopers, prefabDeveloper).GetComponent<CreditItem>().UpdateLabel(i);
		}
		listDevelopers.GetComponent<UITable>().enabled = true;
        listDevelopers.GetComponent<UITable>().onReposition += EndPointList;
		
        isStart = true;
		#endif
	}
	
	#if NGUI_2_7_0_OR_NEWER
    private void EndPointList()
    {
        ContentOnCenter(scrollView.bounds.size.y);
    }

    private void ContentOnCenter(float heightDown)
    {
        lastPoint = -(heightDown + scrollView.panel.baseClipRegion.w/2);
		ResetContentPosition();
    }
	
	private void ResetContentPosition(bool fromStart = false)
	{
		contentShift =  new Vector3(0, -(scrollView.panel.baseClipRegion.w / 2 + scrollView.transform.localPosition.y - (fromStart ? -60 : 300)));
        scrollView.transform.localPosition += contentShift;
        var clipOffset = scrollView.panel.clipOffset;
        clipOffset.x -= contentShift.x;
        clipOffset.y -= contentShift.y;
        scrollView.panel.clipOffset = clipOffset;
	}
	
	private void ContentOnCenterFinish()
	{
		centerOnChild.enabled = false;
	}
	#endif

	#if NGUI_2_7_0_OR_NEWER
	void OnEnable()
    {
		base.OnEnable();
        scrollView.movement = UIScrollView.Movement.Vertical;
        scrollView.onDragStarted += onDragStarted;
        scrollView.onDragFinished += onDragFinished;
	    startBoundSize = scrollView.bounds.size.y;
        if (!isStart)
        {
            scrollView.panel.onGeometryUpdated += OnGeometryUpdated;
        }
        else
        {
            ResetContentPosition();
        }
		Invoke("IM_startMove", startWait);
	}
	
    private void OnGeometryUpdated()
    {
        if (scrollView.bounds.size.y > startBoundSize)
        {
            scrollView.panel.onGeometryUpdated -= OnGeometryUpdated;
            EndPointList();
        }
    }
	
	void OnDisable()
    {
		base.OnDisable();
        scrollView.onDragStarted -= onDragStarted;
        scrollView.onDragFinished -= onDragFinished;
		CancelInvoke();
		StopCoroutine("StartMove");
		isDrag = false;
	}
	
	void onDragStarted(){
		CancelInvoke("IM_DragFalse");
		isDrag = true;
	}
	
	void onDragFinished(){
		Invoke("IM_DragFalse", startWait);
	}
	
	void IM_DragFalse(){
		isDrag = false;
	}
	
	void IM_startMove(){
		StartCoroutine("StartMove");
	}
	
	IEnumerator StartMove(){
		
		while(true){
			
			yield return null;
			if(!isDrag){
				if(-scrollView.transform.localPosition.y >= lastPoint){
					if(scrollView.transform.localPosition.y < -(scrollView.panel.baseClipRegion.w/2 + 400)){
						ResetContentPosition(true);
					}else{
						scrollView.MoveRelative( new Vector3(0, speed*Time.deltaTime, 0));
					}
					continue;
				}
			}
			
			if(-scrollView.transform.localPosition.y <= lastPoint && isDrag == false){
				ResetContentPosition(true);
			}
		}
	}
	#endif
}
