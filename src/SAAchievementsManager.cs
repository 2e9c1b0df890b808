using UnityEngine;

// 업적 관리 (SAQuestManager 의 싱글톤 타입)
public class SAAchievementsManager : GSingletonMono<SAAchievementsManager>
{
}
