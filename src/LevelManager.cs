/*
 * Persistent singleton that holds the level registry taken from DataKeeper. Only the first
 * instance loads, and it does so in Awake before assigning itself; later copies are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    // Ссылка на инстанс класса
    private static LevelManager _instance;

    // Получить инстанс
    public static LevelManager Instance
    {
        get { return _instance; }
    }

    // Реестр уровней
    public List<LevelData> levels = new List<LevelData>();

    private void Awake()
    {
        if (_instance == null)
        {
            Download();

            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    public LevelData GetLevel(int id) // Получение уровня по индексу
    {
        return levels.Find(levelData => levelData.id == id);
    }

    /// <summary>
    /// Returns the smallest id greater than the given one, whatever the list order, or int.MaxValue
    /// when none exists. For ids 1, 3 and 7, id 3 gives 7 and id 7 gives int.MaxValue.
    /// </summary>
    public int GetIdOfNextLevel(int id)
    {
        int res = int.MaxValue;

        foreach (LevelData curr in levels)
        {
            if ((curr.id - id) > 0 && curr.id < res)
            {
                res = curr.id;
            }
        }

        return res;
    }

    public void Download()
    {
        // levels is read right after Load returns and again in the callback, so it picks up the
        // list whether loading finishes at once or later.
        DataKeeper.Load(_OnDownloadSuccess);
        levels = DataKeeper.Instance.levels;
    }

    private void _OnDownloadSuccess()
    {
        levels = DataKeeper.Instance.levels;
    }
}
