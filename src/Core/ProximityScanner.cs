/*
 * Scans a sphere around the local player at intervals and passes each object found to
 * GathererManager. The coroutine loops for the component's lifetime. It backs off while the
 * feature is disabled, the mode excludes proximity, or the player or minimap is unavailable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValheimGatherer.Configuration;

namespace ValheimGatherer.Core;

public class ProximityScanner : MonoBehaviour
{
    /// <summary>
    /// The buffer is reused across scans, so at most 128 colliders are handled per pass and any
    /// beyond that are skipped that time.
    /// </summary>
    private readonly Collider[] _hitBuffer = new Collider[128];
    private readonly HashSet<int> _scannedObjectIds = new HashSet<int>();

    private void Start()
    {
        StartCoroutine(ScanRoutine());
    }

    private IEnumerator ScanRoutine()
    {
        while (true)
        {
            var config = GathererManager.Instance.Config;
            if (config == null || !config.Enabled.Value)
            {
                yield return new WaitForSeconds(3f);
                continue;
            }

            var mode = config.Mode.Value;
            if (mode != DiscoveryMode.InteractAndProximity && mode != DiscoveryMode.All)
            {
                yield return new WaitForSeconds(3f);
                continue;
            }

            if (Player.m_localPlayer == null || Player.m_localPlayer.IsDead() || Minimap.instance == null)
            {
                yield return new WaitForSeconds(2f);
                continue;
            }

            PerformScan(config.ProximityRadius.Value);

            // Clamped to one second minimum, so a setting of 0.2 still scans once per second.
            float interval = Mathf.Max(1f, config.ProximityScanInterval.Value);
            yield return new WaitForSeconds(interval);
        }
    }

    private void PerformScan(float radius)
    {
        var center = Player.m_localPlayer.transform.position;
        int hitCount = Physics.OverlapSphereNonAlloc(center, radius, _hitBuffer);

        // The set is cleared each pass; it only stops a GameObject with several colliders from
        // being processed twice in one scan.
        _scannedObjectIds.Clear();

        for (int i = 0; i < hitCount; i++)
        {
            var collider = _hitBuffer[i];
            if (collider == null) continue;

            var go = collider.gameObject;
            var id = go.GetInstanceID();
            if (_scannedObjectIds.Contains(id)) continue;
            _scannedObjectIds.Add(id);

            GathererManager.Instance.TryProcessGameObject(go);
        }
    }
}
