/*
 * Re-anchors two camera paths so they start or end at a given camera pose, then plays them on an
 * effect object. The first path is moved so its first control point sits at the start pose, and
 * the second so its last control point sits at the target pose. Each path is rebuilt from a
 * CameraPathOri snapshot of its authored points and angles, so repeated recalculation always
 * starts from the same reference, not from the previous result. PlayCamAnim drives an object along
 * a path through its CameraPathAnimator, and the two end handlers stop their path before
 * forwarding to OnCamAnimEnd.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CameraPathManager
    {
        #region CamPath

        CameraPath _curCamPath01;
        CameraPath _curCamPath02;

        CameraPath _camPath01 = null;
        CameraPath _camPath02 = null;

        /// <summary>
        /// Assign the current paths here before calling RecalculatePath; a null path is skipped
        /// there.
        /// </summary>
        public CameraPath CurCameraPath01
        {
            get
            {
                return _curCamPath01;
            }
            set
            {
                _curCamPath01 = value;
            }
        }
        public CameraPath CurCameraPath02
        {
            get
            {
                return _curCamPath02;
            }
            set
            {
                _curCamPath02 = value;
            }
        }
        
        public void LoadCamPathByMode(EffectType mode)
        {
        }

        public void LoadCamPathByPath(string path,CameraPath camPath)
        {
            camPath.FromXML(path);
        }
        
        

        /// <summary>
        /// camPathOri1 and camPathOri2 must be snapshots of the paths in CurCameraPath01 and
        /// CurCameraPath02, because all offsets and angles are read from them. Passing -1 makes the
        /// second path anchor on its last point.
        /// </summary>
        public void RecalculatePath(Vector3 startPos, Vector3 startRot, Vector3 toPos, Vector3 toRot, CameraPathOri camPathOri1, CameraPathOri camPathOri2)
        {
            if (_curCamPath01 != null)
            {
                RecalculatePositions(_curCamPath01, camPathOri1, startPos, startRot);
                RecalculateOrientations(_curCamPath01, camPathOri1, startRot);
            }
            if (_curCamPath02 != null)
            {
                RecalculatePositions(_curCamPath02, camPathOri2, toPos, toRot, -1);
                RecalculateOrientations(_curCamPath02, camPathOri2, toRot, -1);
            }
        }

        void RecalculateOrientations(CameraPath camPath, CameraPathOri camPathOri, Vector3 rot, int oriIndex = 0)
        {
            if (camPath == null || camPathOri == null || camPath.numberOfPoints <= 0)
            {
                return;
            }
            CameraPathOrientationList oriList = camPath.orientationList;
            int numberOfOri = oriList.numberOfPoints;
            // With the default anchor index 0 this returns when the path has no orientations; with
            // -1 it never returns here.
            if (oriIndex >= numberOfOri)
            {
                return;
            }
            // A negative index anchors on the last orientation, anything else on the first.
            int curOriIndex = oriIndex < 0 ? (numberOfOri - 1) : 0;
            CameraPathOrientation curOri = oriList[curOriIndex];
            Vector3 curConfRot = camPathOri.eulerAngles[curOriIndex];
            // Snapshot angles come from Quaternion.eulerAngles, which Unity reports in 0..360, so
            // ReverseRot normally leaves them unchanged.
            curConfRot = ReverseRot(curConfRot); 
            
            // Exact Vector3 equality against the live anchor, so a pose that already matches
            // leaves the orientations untouched.
            if (curOri.rotation.eulerAngles == rot)
            {
                return;
            }
            // Each orientation keeps its authored difference from the anchor and is shifted onto
            // the new anchor angle. Example: authored (0,10,0) and (0,40,0) with anchor (0,10,0)
            // and rot (0,-90,0). ResetRot gives (0,270,0), so the results are (0,270,0) and
            // (0,300,0).
            for (int i = 0; i < numberOfOri; i++)
            {
                CameraPathOrientation ori = oriList[i];
                Vector3 deltaRot = camPathOri.eulerAngles[i] - curConfRot;
                ori.rotation.eulerAngles = ResetRot(rot) + deltaRot;
            }
        }

        /// <summary>
        /// Adds 360 once to each negative component, mapping -360..0 into 0..360; values below -360
        /// stay negative.
        /// </summary>
        Vector3 ResetRot(Vector3 rot)
        {
            Vector3 ret = rot;
            ret.x = ResetAngle(ret.x);
            ret.y = ResetAngle(ret.y);
            ret.z = ResetAngle(ret.z);
            return ret;
        }

        Vector3 ReverseRot(Vector3 rot)
        {
            Vector3 ret = rot;
            ret.x = ReverseAngle(ret.x);
            ret.y = ReverseAngle(ret.y);
            ret.z = ReverseAngle(ret.z);
            return ret;
        }

        float ResetAngle(float angle)
        {
            float ret = angle;
            if (ret < 0)
            {
                ret += 360;
            }
            return ret;
        }
        float ReverseAngle(float angle) {
            float ret = angle;
            if (ret < 0)
            {
                ret -= angle;
            }
            return ret;
        }
        /// <summary>
        /// Moves every control point so the anchor lands on pos, then turns the whole shape by the
        /// difference between rot and the anchor's authored angle. The anchor is the first point,
        /// or the last when index is negative. Example: authored points (0,0,0) and (0,0,10),
        /// anchor angle zero, pos (5,0,0), rot (0,90,0). The offset (0,0,10) turns to (10,0,0),
        /// giving points (5,0,0) and (15,0,0).
        /// </summary>
        void RecalculatePositions(CameraPath camPath, CameraPathOri camPathOri, Vector3 pos, Vector3 rot, int index = 0)
        {
            if (camPath == null || camPathOri == null || camPath.numberOfPoints <= 0)
            {
                return;
            }
            int pointsCount = camPath.numberOfPoints;
            if (index >= pointsCount)
            {
                return;
            }
            int curIndex = index < 0 ? (pointsCount - 1) : 0;
            CameraPathControlPoint curCP = camPath[curIndex];
            Vector3 curPos = curCP.worldPosition;
            Vector3 curConfRot = Vector3.zero;
            CameraPathOrientationList oriList = camPath.orientationList;
            if (oriList != null)
            {
                int numberOfOri = oriList.numberOfPoints;
                // Orientations and control points are indexed separately; the anchor angle is the
                // first or last orientation, chosen the same way as curIndex.
                int curOriIndex = index < 0 ? (numberOfOri - 1) : 0;
                CameraPathOrientation curOri = oriList[curOriIndex];
                if (curOri != null)
                {
                    curConfRot = camPathOri.eulerAngles[curOriIndex];
                }
            }
            // The difference of two 0..360 angles can be negative, so it is passed through
            // ResetRot again. Example: rot y 10 and authored y 350 give -340, then 20.
            curConfRot = ResetRot(rot) - ResetRot(curConfRot);
            curConfRot = ResetRot(curConfRot);

            // Only position is compared, so if the anchor already sits at pos, a changed rot alone
            // leaves the points as they are.
            if (curPos == pos)
            {
                return;
            }
            
            bool isBezier = camPath.interpolation == CameraPath.Interpolation.Bezier;
            //offset是为了保证偏移的距离不变，保证路径的不变
            for (int i = 0; i < pointsCount; i++)
            {
                Vector3 offset = camPathOri.worldPosition[i] - camPathOri.worldPosition[curIndex];
                offset = Quaternion.Euler(curConfRot) * offset;
                camPath[i].worldPosition = ResetPos(pos, offset);
                // Handle vectors from the snapshot are turned by the same rotation and written
                // back without adding pos. Backward handles are rewritten only for points whose
                // handles are split.
                if (isBezier)
                {
                    Vector3 forwardCtrlPoints = Quaternion.Euler(curConfRot) * camPathOri.pointsForwardCtrlPoints[i];
                    camPath[i].forwardControlPointLocal = forwardCtrlPoints;
                    if (camPath[i].splitControlPoints)
                    {
                        Vector3 backwardCtrlPoints = Quaternion.Euler(curConfRot) * camPathOri.pointsBackwardCtrlPoints[i];
                        camPath[i].backwardControlPoint = backwardCtrlPoints;
                    }
                }
            }
        }

        Vector3 ResetPos(Vector3 pos, Vector3 deltaVec3)
        {
            Vector3 ret = pos;
            ret.x += deltaVec3.x;
            ret.y += deltaVec3.y;
            ret.z += deltaVec3.z;
            return ret;
        }

        /// <summary>
        /// Both objects are activated before playing. If the path's object has no
        /// CameraPathAnimator, they stay active but nothing plays and the callback is not attached.
        /// </summary>
        public void PlayCamAnim(CameraPath camPath, GameObject effectObj, CameraPathAnimator.AnimationFinishedEventHandler callback = null)
        {
            if (camPath == null || effectObj == null)
            {
                return;
            }
            effectObj.SetActive(true);
            camPath.gameObject.SetActive(true);
            CameraPathAnimator camPathAnim = camPath.GetComponent<CameraPathAnimator>();
            if (camPathAnim != null)
            {
                camPathAnim.animationObject = effectObj.transform;
                camPathAnim.Play();
                if (callback != null)
                {
                    // Unsubscribed first, so replaying with the same callback keeps one
                    // subscription.
                    camPathAnim.AnimationFinishedEvent -= callback;
                    camPathAnim.AnimationFinishedEvent += callback;
                }
            }
        }
        public void StopCamAnim(CameraPath camPath)
        {
            if(camPath == null)
            {
                return;
            }
            camPath.gameObject.SetActive(false);
            CameraPathAnimator camPathAnim = camPath.GetComponent<CameraPathAnimator>();
            if(camPathAnim != null)
            {
                camPathAnim.Stop();
            }
        }
        /// <summary>
        /// Invoked by both end handlers after their path has been stopped.
        /// </summary>
        public CameraPathAnimator.AnimationFinishedEventHandler OnCamAnimEnd;

        /// <summary>
        /// Stops the first path, then forwards to OnCamAnimEnd if a handler is set.
        /// </summary>
        public void OnCamPath01AnimEnd()
        {
            StopCamAnim(_curCamPath01);
            if (OnCamAnimEnd != null)
            {
                OnCamAnimEnd();
            }
        }
        public void OnCamPath02AnimEnd()
        {
            StopCamAnim(_curCamPath02);
            if (OnCamAnimEnd != null)
            {
                OnCamAnimEnd();
            }
        }
        #endregion
    }

    #region CamPathOri
    /// <summary>
    /// Snapshot of a path's authored layout, copied once at construction so later edits to the path
    /// do not change it. eulerAngles is indexed by orientation, and the other arrays by control
    /// point. A null path leaves all arrays null. The Bezier arrays exist only for Bezier paths,
    /// and a backward entry is filled only where that point's handles are split; otherwise it stays
    /// zero.
    /// </summary>
    public class CameraPathOri
    {
        //初始action         
        public Vector3[] eulerAngles;
        public Vector3[] worldPosition;
        //当前bezier's控制点
        public Vector3[] pointsForwardCtrlPoints;
        public Vector3[] pointsBackwardCtrlPoints;
        public bool[] splitCtrlPoint;

        public CameraPathOri(CameraPath camPath)
        {
            if (camPath == null)
            {
                return;
            }
            CameraPathOrientationList oriList = camPath.orientationList;
            eulerAngles = new Vector3[oriList.numberOfPoints];

            for (int i = 0; i < eulerAngles.Length; i++)
            {
                Vector3 rot = oriList[i].rotation.eulerAngles;
                eulerAngles[i] = new Vector3(rot.x, rot.y, rot.z);
            }

            worldPosition = new Vector3[camPath.numberOfPoints];
            bool isBezier = camPath.interpolation == CameraPath.Interpolation.Bezier;
            if (isBezier)
            {
                pointsForwardCtrlPoints = new Vector3[camPath.numberOfPoints];
                pointsBackwardCtrlPoints = new Vector3[camPath.numberOfPoints];
                splitCtrlPoint = new bool[camPath.numberOfPoints];
            }
            for (int i = 0; i < camPath.numberOfPoints; i++)
            {
                CameraPathControlPoint ctrlPoint = camPath[i];
                worldPosition[i] = new Vector3(ctrlPoint.worldPosition.x, ctrlPoint.worldPosition.y, ctrlPoint.worldPosition.z);
                if (isBezier)
                {
                    splitCtrlPoint[i] = camPath[i].splitControlPoints;
                    Vector3 forwardCtrlPoint = ctrlPoint.forwardControlPointLocal;
                    pointsForwardCtrlPoints[i] = new Vector3(forwardCtrlPoint.x, forwardCtrlPoint.y, forwardCtrlPoint.z);
                    if (splitCtrlPoint[i])
                    {
                        Vector3 backwardCtrlPoint = ctrlPoint.backwardControlPoint;
                        pointsBackwardCtrlPoints[i] = new Vector3(backwardCtrlPoint.x, backwardCtrlPoint.y, backwardCtrlPoint.z);
                    }
                }
            }
        }
    }
    #endregion
}
