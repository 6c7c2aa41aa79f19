/*
 * Runs the message link for the scene's lifetime. Awake opens MSG_Manager on Port and wraps each
 * EnvObjects entry in an env entity. FixedUpdate advances the shared CLR_Bot.RealPhysicsTime and
 * has every env entity send its message. Update pumps MSG_Manager, and OnDestroy stops it.
 */
using CLR.MSG;
using UnityEngine;

/// <summary>
/// Starts and pumps the message manager and owns the env entities, 2000 + i for EnvObjects[i].
/// </summary>
public class CLR_GOManager : MonoBehaviour
{
    public int Port = 5050;
    public GameObject[] EnvObjects;

    CLR_EnvEntity[] mEnvEntities;

    public static int GetQualityLevel()
    {
        return QualitySettings.GetQualityLevel();
    }

    void Awake()
    {
        MSG_Manager.Start(Port);

        mEnvEntities = new CLR_EnvEntity[EnvObjects.Length];
        for (int i = 0; i < EnvObjects.Length; i++)
        {
            GameObject go = EnvObjects[i];
            // IDs follow the array order, so in Scene the Signal object, EnvObjects[0], becomes
            // entity 2000.
            mEnvEntities[i] = new CLR_EnvEntity(go.name, 2000 + i, go);
        }
    }

    void FixedUpdate()
    {
        CLR_Bot.RealPhysicsTime += Time.fixedDeltaTime;

        foreach (CLR_EnvEntity env in mEnvEntities)
            env.SendMSG();
    }

    void Update()
    {
        MSG_Manager.Update();
    }

    void OnDestroy()
    {
        MSG_Manager.Stop();
    }
}
