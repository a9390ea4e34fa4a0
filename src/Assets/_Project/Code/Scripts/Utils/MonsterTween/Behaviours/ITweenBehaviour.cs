/*
 * Tween behaviour callbacks: OnStart, OnUpdate receiving progress t, and OnComplete.
 */
namespace Assets._Project.Code.Scripts.Utils.MonsterTween.Behaviours
{
    public interface ITweenBehaviour
    {
        void OnStart();

        void OnUpdate(float t);

        void OnComplete();
    }
}
