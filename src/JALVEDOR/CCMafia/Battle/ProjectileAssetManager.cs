/*
 * Loads projectile prefabs by key from Resources and returns a new instance each call, through one
 * lazily created shared instance.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Asset management/loader for projectiles
    /// </summary>
    public class ProjectileAssetManager
    {
        private static ProjectileAssetManager instance;

        private ProjectileAssetManager()
        {
        }

        public static ProjectileAssetManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new ProjectileAssetManager();

                return instance;
            }
        }

        public GameObject LoadProjectile(string pKey)
        {
            // A key k resolves to Prefabs/Projectiles/k. An unknown key makes Resources.Load
            // return null, and the instantiation then fails.
            GameObject loadedProjectile = Resources.Load<GameObject>((string.Format("Prefabs/Projectiles/{0}", pKey)));
            GameObject newProjectile = Object.Instantiate(loadedProjectile) as GameObject;

            return newProjectile;
        }
    }
}
