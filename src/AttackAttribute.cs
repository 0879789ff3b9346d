using System;

[Serializable]
public class AttackAttribute {        //공격 판정에 대한 정의.
    public eAttackType type;

    public HitFrame[] hits;

    /// <summary>
    /// The first window containing the time wins, with bounds inclusive; no match means Knockback.
    /// </summary>
    public eAttackResult CheckHit(float time) {
        foreach(HitFrame hf in hits) {           //해당 구간에 있는지 검색하고 그 타입을 리턴
            if(time >= hf.beginTime && time <= hf.endTime) {
                return hf.type;
            }
        }

        return eAttackResult.Knockback;
    }
}

[Serializable]
public class HitFrame {
    public eAttackResult type;           //판정 결과

    /// <summary>
    /// Given in frames and turned into seconds when read.
    /// </summary>
    public int begin;    //Frame 기준으로 계산
    public int end;      

    public float beginTime { get { return UnityUtil.ConvertFrameToTime(begin); } }
    public float endTime { get { return UnityUtil.ConvertFrameToTime(end); } }
}
