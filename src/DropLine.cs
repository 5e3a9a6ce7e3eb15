/*
 * Draws an aiming curve every frame. Common.Bezier is sampled at nine points along a path of three
 * points: the loaded ball from BottleUI shifted 24 units right, a raised control point, and the
 * player's ghost ball. The samples are written to the LineRenderer at z 5. The line is shown only
 * while a BattleManager and its playerCircle exist and the ghost ball is active in the hierarchy.
 */
using UnityEngine;

public class DropLine : MonoBehaviour
{
    /// <summary>
    /// Needs at least two entries: [0] anchors the control point and [1] is the end used when there
    /// is no player circle.
    /// </summary>
    public Vector3[] Position;

    private LineRenderer m_LineRender;

	// Use this for initialization
	void Start ()
    {
        m_LineRender = GetComponent<LineRenderer>();
        LineUpdate();
	}
	
	// Update is called once per frame
	void Update ()
    {
        LineUpdate();
	}

    private void LineUpdate()
    {
        float per       = 0;
        Vector3 pos     = Vector3.zero;
        Vector3 end     = Position[1];
        Vector3[] path  = new Vector3[3];

		if ( BattleManager.GetInstance() != null ) {
	        //ターゲットが存在すれば

	        if ( BattleManager.GetInstance().playerCircle != null )
	        {
	            end = BattleManager.GetInstance().playerCircle.ghostBall.transform.position;

	            m_LineRender.enabled = BattleManager.GetInstance().playerCircle.ghostBall.gameObject.activeInHierarchy;
	        }
	        else
	        {
	            m_LineRender.enabled = false;
	        }

		} else { 
	            m_LineRender.enabled = false;
		}
        //startは現在装填バルの位置

		Vector3 start = Singleton<BottleUI>.GetInstance().GetBallPosition();
		start.x += 24;

        // The control point is the midpoint between Position[0] and end, raised 80 units: (0,0,0)
        // and (100,200,0) give (50,180,0).
        path[0] = start;

        //constrolは推進地点と、現在位置での適当な軌道上の点
        path[1] = Vector3.Lerp( Position[ 0 ], end, 0.5f ) + ( Vector3.up * 80.0f );

        path[2] = end;

        //1/8刻みで更新
        for(int i = 0; i < 9; i++)
        {
            if(i != 0)
            {
                per = i/8.0f;
            }

            // per takes 0, 1/8 … 1, so the nine positions reach the end point.
            pos   = Common.Bezier(path,  per );
            pos.z = 5f;
            m_LineRender.SetPosition(i, pos );
        }
    }

	public void SetLayout( bool multi )
	{
		if ( multi )	transform.localPosition = new Vector3( 0.0f, 0, 0.0f );
		else			transform.localPosition = new Vector3( 0.0f, 0, 0.0f );
	}
}
