using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerPlatformInteraction : NetworkBehaviour
{
    // Platformdaki oyuncu sayısı ve platformun ilk kinematik durumu
    private static readonly Dictionary<Rigidbody, (bool wasKinematic, int players)> platforms = new Dictionary<Rigidbody, (bool wasKinematic, int players)>();

    // Çarpışma başladığında çalışacak
    private void OnCollisionEnter(Collision collision)
    {
        if (isServer)  // Yalnızca server'da çalışsın
        {
            if (collision.gameObject.CompareTag("Platform"))
            {
                if (collision.gameObject.GetComponent<NetworkIdentity>() != null)
                {
                    // Oyuncuyu platformun child'ı yap
                    RpcSetParent(collision.gameObject, gameObject);

                    // Platformun Rigidbody'si varsa kinematik yapalım
                    Rigidbody platformRb = collision.gameObject.GetComponent<Rigidbody>();
                    if (platformRb != null)
                    {
                        platforms.TryGetValue(platformRb, out var platform);
                        platforms[platformRb] = (platform.players == 0 ? platformRb.isKinematic : platform.wasKinematic, platform.players + 1);
                        platformRb.isKinematic = true;  // Platform hareket etmeyecek
                    }
                }
            }
        }
    }

    // Çarpışma sona erdiğinde çalışacak
    private void OnCollisionExit(Collision collision)
    {
        if (isServer)  // Yalnızca server'da çalışsın
        {
            if (collision.gameObject.CompareTag("Platform"))
            {
                // Oyuncunun platforma bağlı parentlığını kaldır
                RpcRemoveParent(collision.gameObject, gameObject);

                // Son oyuncu inince platformun fizik etkileşimini geri al
                Rigidbody platformRb = collision.gameObject.GetComponent<Rigidbody>();
                if (platformRb != null && platforms.TryGetValue(platformRb, out var platform))
                {
                    if (platform.players > 1)
                    {
                        platforms[platformRb] = (platform.wasKinematic, platform.players - 1);
                    }
                    else
                    {
                        platforms.Remove(platformRb);
                        platformRb.isKinematic = platform.wasKinematic;  // Platform ilk durumuna döner
                    }
                }
            }
        }
    }

    // RPC ile oyuncunun parentını platform olarak ayarlayacak
    [ClientRpc]
    private void RpcSetParent(GameObject platform, GameObject player)
    {
        if (platform != null && player != null)
        {
            player.transform.SetParent(platform.transform);
        }
    }

    // RPC ile oyuncunun parentlığını kaldıracak
    [ClientRpc]
    private void RpcRemoveParent(GameObject platform, GameObject player)
    {
        if (platform != null && player != null)
        {
            // Oyuncunun parentlığını sıfırlıyoruz
            player.transform.SetParent(null);
        }
    }
}
