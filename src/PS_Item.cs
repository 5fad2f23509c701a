/*
 * Sets up the particle system of one stream segment: Init turns the speed, length, width, density
 * and size fields into ps1 settings, so particles leave one end and die after covering segLength.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PS_Item : MonoBehaviour
{
    public bool update = false;
    public Transform mesh;
    public ParticleSystem ps1, ps2;

    public float density = 5;
    public float speed = 2;
    public float segWidth = 1;
    public float segLength = 2;
    public float size = 30;

    void Awake()
    {
    }

    public void Init(float fading)
    {
        SetData(ps1, fading);
    }

    private void SetData(ParticleSystem ps, float fading)
    {
        var emission = ps.emission;
        var shape = ps.shape;
        
        var rate = emission.rate;

        ps.startSpeed = speed / 10;
        // Lifetime is length over speed, so speed 2 and segLength 2 give a start speed of 0.2 and
        // a lifetime of 10 s.
        ps.startLifetime = segLength / ps.startSpeed;
        ps.startSize = size / 100;
        float d = density * segWidth / 10;


        rate.constantMax = d * speed / 2;

        emission.rate = rate;

        shape.radius = segWidth / 10;
    }

    void Update()
    {
    }

    void LateUpdate()
    {
    }
}
