/*
 * Scene factory that turns prefab names into instances and plays a destroy sound for each object
 * type. Prefabs are looked up by GameObject name. The objects list holds the BaseObject components
 * of those prefabs themselves, is filled in Start, and is matched by GetTypeName rather than by
 * name. Creation goes through CreateBaseObject, with CreateCrystal and CreateVoidObject as
 * shortcuts, while Player comes from PlayersController instead of the prefab list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
    // Ссылка на инстанс класса
    private static ObjectManager _instance;
    // Получить инстанс
    public static ObjectManager Instance
    {
        get { return _instance; }
    }

    public AudioSource ghostDestroyEffect;
    public AudioSource swaperDestroyEffect;
    public AudioSource crystalDestroyEffect;
    public AudioSource portalDestroyEffect;
    public AudioSource eaterDestrouEffect;
    
    // Реестр префабов
    public GameObject[] prefabs;

    // Реестр объектов
    private List<BaseObject> objects = new List<BaseObject>();

    /// <summary>
    /// Later copies are destroyed, and unlike the other managers this one is not kept across scene
    /// loads.
    /// </summary>
    void Awake()
    {
        if (_instance == null) {
            _instance = this;
        }
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Name and type lookups find nothing until Start has filled this list.
    /// </summary>
    void Start()
    {
        foreach(GameObject prefab in prefabs)
        {
            objects.Add(prefab.GetComponent<BaseObject>());
        }
    }

    public GameObject GetPrefabByName(string prefabName) // Получение префаба по имени
    {
        // Linear scan that returns the first prefab with a matching name, or null.
        for (int i = 0; i < prefabs.Length; i++)
        {
            if (prefabs[i].name == prefabName)
            {
                return prefabs[i];
            }
        }

        return null;
    }

    public BaseObject GetBaseObjectByName(string objectName)
    {
        // The spelling MegaJump is mapped to Megajump before type names are compared.
        if (objectName == "MegaJump")
        {
            objectName = "Megajump";
        }
        foreach (BaseObject baseObject in objects)
        {
            if (baseObject.GetTypeName() == objectName)
            {
                return baseObject;
            }
        }

        return null;
    }

    public GameObject CreateObject(string objName) // Создание объекта по имени
    {
        GameObject obj = GetPrefabByName(objName);
        return Instantiate(obj) as GameObject;
    }

    public BaseObject CreateBaseObject(string objName) // Создание объекта с типом BaseObject
    {
        if (string.IsNullOrEmpty(objName))
            return null;

        GameObject obj;
        // Player is instantiated from whatever PlayersController currently returns, not from
        // prefabs.
        if (objName == "Player")
        {
            obj = Instantiate(PlayersController.Instance.ReturnCurrentPlayer()) as GameObject;
        }
        else
        {
            GameObject objPrefab = GetPrefabByName(objName);
            if (objPrefab != null)
            {
                obj = Instantiate(objPrefab) as GameObject;
            }
            else
            {
                obj = null;
            }
        }
        // Null results come from an empty name, an unknown prefab or an instance without a
        // BaseObject component.
        if (obj != null)
        {
            return obj.GetComponent<BaseObject>();
        }

        return null;
    }

    public Crystal CreateCrystal() // Создание кристалла
    {
        return CreateBaseObject("Crystal") as Crystal;
    }

    public VoidObject CreateVoidObject() // Создание пустого тайла
    {
        return CreateBaseObject("VoidObject") as VoidObject;
    }

    public Crystal CreateCrystal(Tile tile) // создание кристалла с заданной координатой
    {
        Crystal cryst = CreateCrystal();
        cryst.SetTile(tile);
        return cryst;
    }

    public List<BaseObject> GetAllObjects()
    {
        return objects;
    }

    public void PlayDestroyEffect(string obj)
    {
        // Matches the type name string; any other name plays nothing.
        switch (obj)
        {
            case"Crystal":
                    crystalDestroyEffect.PlayEffect(true);
                    break;
            case "Swaper":
                    swaperDestroyEffect.PlayEffect(true);
                    break;
            case "Ghost":
                    ghostDestroyEffect.PlayEffect(true);
                    break;
            case "Portal":
                    portalDestroyEffect.PlayEffect(true);
                    break;
            case "Eater":
                    eaterDestrouEffect.PlayEffect(true);
                    break;
            default:
                break;
        }
    }
}
