/*
 * Sets up a sphere's particle system with the same formulas as PS_Item: start speed speed/10,
 * lifetime segLength over start speed, start size size/100 and shape radius segWidth/10.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PS_Sphere : MonoBehaviour
{
    public bool update = false;
    public Transform mesh;
    public ParticleSystem ps1;

    public float density = 5;
    public float speed = 2;
    public float segLength = 1;
    public float segWidth = 1;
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

        // rate is a copied MinMaxCurve struct, so it has to be assigned back to emission.rate for
        // the change to apply.
        var rate = emission.rate;

        ps.startSpeed = speed / 10;
        ps.startLifetime = segLength / ps.startSpeed;
        ps.startSize = size / 100;
        float d = density * segWidth / 10;


        // For example, density 200, segWidth 11 and speed 2 give d = 220 and an emission rate of
        // 220.
        rate.constantMax = d * speed / 2;

        emission.rate = rate;

        shape.radius = segWidth / 10;
    }
}
