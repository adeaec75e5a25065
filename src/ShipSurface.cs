/*
 * Applies per-ship appearance to a hull mesh. It finds three materials on the renderer by name,
 * then sets two tint colors and the name textures, either for the player's ship or for another
 * user's ship at a pier. GetMaterials must run first, because the setters skip any material field
 * that is still null. Name textures come from TextCapture.GetNameTexture keyed by a string, with a
 * Resources texture as the fallback.
 */
using UnityEngine;

public class ShipSurface : MonoBehaviour
{
    // Model
    public MeshRenderer body_mesh_renderer;
    public ParticleSystem[] smokes;

    // Texture
    private Material body_material;
    private Material company_name_material;
    private Material ship_name_material;
    
    private void Awake()
    {
    }
    
    /// <summary>
    /// Reading materials yields per-renderer instances whose names carry " (Instance)", so each
    /// name is matched with and without it; model 3, for example, matches "ship3 (Instance)". A
    /// material that is not found leaves the field set by any earlier call unchanged.
    /// </summary>
    private void GetMaterials(int model)
    {
        Material[] body_mesh_materials = body_mesh_renderer.materials;
        for (int i = 0; i < body_mesh_materials.Length; ++i)
        {
            if (body_mesh_materials[i].name.Equals("ship" + model + " (Instance)") || body_mesh_materials[i].name.Equals("ship" + model))
            {
                body_material = body_mesh_materials[i];
            }
            else if (body_mesh_materials[i].name.Equals("text (Instance)") || body_mesh_materials[i].name.Equals("text"))
            {
                company_name_material = body_mesh_materials[i];
            }
            else if (body_mesh_materials[i].name.Equals("textship (Instance)") || body_mesh_materials[i].name.Equals("textship"))
            {
                ship_name_material = body_mesh_materials[i];
            }
        }
    }

    public void updateShipModel(int model)
    {
        GetMaterials(model);

        // Materials are always looked up, but colors and the company name are set only when g.gl
        // is not null.
        if (g.gl != null)
        {
            // set color
            for(int i=0;i<2;++i)
            {
                // Stored components run from 0 to 255 and are scaled to the range 0 to 1; for
                // example, (255, 128, 0) becomes about (1, 0.5, 0) with full alpha.
                Color new_color = new Color((float)g.gl.User.company_ship_color[i, 0] / 255f, (float)g.gl.User.company_ship_color[i, 1] / 255f, (float)g.gl.User.company_ship_color[i, 2] / 255f, 1);
                UpdateColor(i, new_color);
            }
            UpdateCompanyNameTexture();
        }
    }

    public void updatePierShipModel(int pier)
    {
        // Pier ships use their stored model and colors, and their textures are keyed by pier; pier
        // 2, for example, reads pier_ship_2.
        GetMaterials(g.gl.OtherUserShipInPort[pier].model);
        for (int i = 0; i < 2; ++i)
        {
            UpdateColor(i, g.gl.OtherUserShipInPort[pier].color[i]);
        }

        UpdatePierCompanyNameTexture(pier);
        UpdatePierShipNameTexture(pier);
    }

    public void UpdateColor(int part, Color color)
    {
        if(body_material != null)
        {
            // Part 0 sets _ColorA, and every other part value sets _ColorB.
            if (part == 0)
            {
                body_material.SetColor("_ColorA", color);
            }
            else
            {
                body_material.SetColor("_ColorB", color);
            }
        }
    }

    private void UpdateCompanyName(string file_name)
    {
        if (company_name_material != null)
        {
            Texture2D local_texture = TextCapture.GetNameTexture(file_name);
            // Without a returned texture, the fallback resource is set instead, so the material
            // does not keep an earlier name.
            if (local_texture != null)
            {
                company_name_material.SetTexture("_MainTex", local_texture);
            }
            else
            {
                Texture tp_texture = Resources.Load<Texture>("Image/Common/1by1tp");
                company_name_material.SetTexture("_MainTex", tp_texture);
            }
        }
    }

    public void UpdateCompanyNameTexture()
    {
        // The player's company name texture is keyed as "0".
        UpdateCompanyName(0.ToString());
    }

    private void UpdatePierCompanyNameTexture(int pier)
    {
        UpdateCompanyName("pier_company_"+pier.ToString());
    }

    public void ClearCompanyNameTexture()
    {
        if (company_name_material != null)
        {
            Texture tp_texture = Resources.Load<Texture>("Image/Common/1by1tp");
            company_name_material.SetTexture("_MainTex", tp_texture);
        }
    }

    private void UpdateShipName(string file_name)
    {
        if (ship_name_material != null)
        {
            bool on_load_texture = false;
            Texture2D local_texture = TextCapture.GetNameTexture(file_name);
            if (local_texture != null)
            {
                ship_name_material.SetTexture("_MainTex", local_texture);
                on_load_texture = true;
            }

            if (!on_load_texture)
            {
                Texture tp_texture = Resources.Load<Texture>("Image/Common/1by1tp");
                ship_name_material.SetTexture("_MainTex", tp_texture);
            }
        }
    }

    public void UpdateShipNameTexture(int ship_idx)
    {
        if (ship_name_material != null)
        {
            // ship_idx >= 0 is tested first, so a negative index never reaches UserShipArrayIndex.
            // The ship is found through that array, but the texture key is ship_idx itself.
            if (ship_idx >= 0 && g.gl.UserShip[g.gl.UserShipArrayIndex[ship_idx]].status >= 0)
            {
                UpdateShipName(ship_idx.ToString());
            } else
            {
                Texture tp_texture = Resources.Load<Texture>("Image/Common/1by1tp");
                ship_name_material.SetTexture("_MainTex", tp_texture);
            }
        }
    }

    private void UpdatePierShipNameTexture(int pier)
    {
        UpdateShipName("pier_ship_" + pier.ToString());
    }

    public void PlaySmoke()
    {
        for(int i=0;i<smokes.Length;++i)
        {
            // Each object is activated before Play so the particle system runs on an active
            // object.
            smokes[i].gameObject.SetActive(true);
            smokes[i].Play();
        }
    }

    public void StopSmoke()
    {
        for (int i = 0; i < smokes.Length; ++i)
        {
            // Stopping only deactivates the objects, and PlaySmoke reactivates them.
            smokes[i].gameObject.SetActive(false);
        }
    }
}
