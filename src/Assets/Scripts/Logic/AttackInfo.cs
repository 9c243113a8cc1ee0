/// <summary>
/// 战斗行动信息
/// </summary>
public class AttackInfo
{
    public MyStatus status;
    public float time;      // 等待时间(秒)
    public int standId;     // 行动者站位
    public int value;       // 目标站位或数值
    public int value2;
}
