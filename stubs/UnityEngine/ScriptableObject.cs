// Stands in for Unity's UnityEngine.ScriptableObject.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)System.Activator.CreateInstance(typeof(T), true);
            Cloner.FillNulls(so);
            PlayerLoop.Send(so, "Awake");
            PlayerLoop.Send(so, "OnEnable");
            return so;
        }
    }
}
