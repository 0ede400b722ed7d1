using UnityEngine;
using Mirror;

public class PlayerDistanceLimit : NetworkBehaviour
{
    public Transform targetObject; // Diğer oyuncu nesnesi
    public float pullStrength = 10f; // Çekim kuvveti
    public float maxDistance = 3f; // Maksimum mesafe
    public float elasticity = 1f; // Esneklik değeri
    public float maxPullDistance = 5f; // Çekim mesafesi (5 metre ve üzeri)

    private Rigidbody playerRb; // Bu oyuncunun Rigidbody'si

    void Start()
    {
        if (!isServer) return;

        // Bu objenin rigidbody'sini alıyoruz
        playerRb = transform.root.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (!isServer) return;

        // Eğer hedef nesne varsa, mesafeyi kontrol et
        if (targetObject != null)
        {
            // Hedef nesneye olan mesafeyi hesapla
            float distance = Vector3.Distance(transform.position, targetObject.position);

            // Eğer hedef nesneyle mesafe maxDistance değerini geçtiyse, esneklik uygula
            if (distance > maxDistance)
            {
                // Hedef nesneye doğru bir kuvvet uygula (esneklik hesabı)
                float stretchAmount = distance - maxDistance;

                if (stretchAmount > elasticity)
                {
                    // Çekim kuvveti ekle (esneme durumu)
                    Vector3 pullDirection = (targetObject.position - transform.position).normalized;
                    float pullForce = Mathf.Clamp(stretchAmount - elasticity, 0f, maxDistance) * pullStrength;

                    // Kuvvet uyguluyoruz
                    playerRb.AddForce(pullDirection * pullForce, ForceMode.Force);
                }
            }

            // Eğer mesafe maxPullDistance değerini geçtiyse, çekimi başlat
            if (distance > maxPullDistance)
            {
                // Çekim kuvveti uygula
                Vector3 pullDirection = (targetObject.position - transform.position).normalized;
                playerRb.AddForce(pullDirection * pullStrength, ForceMode.Force);
            }
        }
        else
        {
            // Sahnedeki tüm PlayerCheck'leri bulun
            PlayerCheck[] allPlayers = FindObjectsByType<PlayerCheck>(FindObjectsSortMode.None);
            Transform ownRootTransform = GetComponentInParent<PlayerCheck>().transform; // Bu oyuncunun root'u

            foreach (PlayerCheck player in allPlayers)
            {
                // Eğer aktifse ve kendiliğinde değilse, hedef al
                if (player.gameObject.activeInHierarchy && player.transform != ownRootTransform)
                {
                    targetObject = player.transform;
                    break; // İlk uygun hedefi bulduğumuzda döngüyü sonlandır
                }
            }
        }

        // Hedef kendi oyuncumuzsa, hedefi temizle
        if (targetObject != null && targetObject == GetComponentInParent<PlayerCheck>().transform)
        {
            targetObject = null;
        }
    }

    [Command]
    public void CmdPullPlayer(Transform target)
    {
        // Hedef objeyi belirleme
        targetObject = target;
    }

    // Çekme komutunu çağıran fonksiyon
    public void PullPlayer(Transform target)
    {
        if (isServer)
        {
            targetObject = target;
        }
        else
        {
            CmdPullPlayer(target);
        }
    }
}
