/*
 * Shows and animates up to four cargo container models on a ship according to how full it is. Both
 * SetAnimation overloads choose a mode from ani_type. They compute a load ratio against the
 * indexed ship's dwt: the first overload uses the ship's stored loads, the second a weight passed
 * in. The ratio sets how many containers stay active, counting up from index 0. LoadContainer and
 * the looping branches share _AnimationStateContainers, and each one overwrites slot i with the
 * state of the clip named after container i's object.
 */
using UnityEngine;

public class ShipAnimationByContainer : MonoBehaviour
{
    /// <summary>
    /// Must hold at least four entries, since every loop indexes 0 to 3, and each Animation needs a
    /// clip named exactly like its GameObject.
    /// </summary>
    public Animation[] _AnimationContainers;
    /// <summary>
    /// Holds the last AnimationState fetched for each container; every branch reassigns a slot
    /// right before it adjusts that slot's state.
    /// </summary>
    public AnimationState[] _AnimationStateContainers = new AnimationState[4];

    
    /// <summary>
    /// Mode 2 restarts looping on all four containers and leaves visibility alone. Mode 0 only
    /// adjusts visibility and starts the clip of each newly shown container. Any other value does
    /// both, but it skips LoadContainer, because all four are already playing.
    /// </summary>
    public void SetAnimation(int ship_array_idx, int ani_type)
    {
        if (ani_type == 2)
        {
            for (int i = 0; i<4; i++)
            {
                // The clip is looked up by the component's object name; Animation's indexer
                // returns null for an unknown name, and the next line would then throw.
                _AnimationStateContainers[i] = _AnimationContainers[i][_AnimationContainers[i].name];
                // Starting at normalizedTime 1 puts the loop at its end point, whereas
                // LoadContainer starts from 0.
                _AnimationStateContainers[i].normalizedTime = 1f;
                _AnimationStateContainers[i].speed = 1f;
                _AnimationStateContainers[i].wrapMode = WrapMode.Loop;
                // Play() without a name plays the component's default clip; the settings above
                // only apply to it if that clip is the one named after the object.
                _AnimationContainers[i].Play();
            }
        }
        else if(ani_type == 0)
        {
            // idle
            if(g.gl.UserShip[ship_array_idx].loads == 0)
            {
                // Empty ship: every container is hidden and no ratio is computed.
                for (int i = 0; i < 4; i++)
                {
                    // Hiding does not reset the clip; the next time a band shows this container,
                    // the inactive check runs LoadContainer and restarts it from 0.
                    _AnimationContainers[i].gameObject.SetActive(false);                   
                }
            }
            else
            {
                // Both operands are cast to float so integer division does not truncate; for
                // example, loads 600 and dwt 1000 give 0.6, which falls in the three-container
                // band.
                float ratio = (float)g.gl.UserShip[ship_array_idx].loads / (float)g.gl.UserShip[ship_array_idx].dwt;
                // Bands: above 0.75 shows four containers, above 0.5 three, above 0.25 two, and
                // any nonzero ratio at or below 0.25 shows one.
                if(ratio > 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Only containers that were hidden get LoadContainer, so one that is
                        // already visible keeps its current playback instead of restarting.
                        if (!_AnimationContainers[i].gameObject.activeSelf)
                        {
                            _AnimationContainers[i].gameObject.SetActive(true);
                            LoadContainer(i);
                        }
                    }
                }
                else if (ratio > 0.5f && ratio <= 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Indices 0 to 2 are shown, and index 3 is always hidden in this band.
                        if(i < 3)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                                LoadContainer(i);
                            }
                        }
                        else
                        {
                            // This hides container 3 even if it was shown before, for example when
                            // the ratio falls from 0.8 to 0.6.
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else if (ratio > 0.25f && ratio <= 0.5f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Two containers, at indices 0 and 1.
                        if (i < 2)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                                LoadContainer(i);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // The lowest band keeps only container 0.
                        if (i < 1)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                                LoadContainer(i);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        else
        {
            // both
            for (int i = 0; i < 4; i++)
            {
                // All four start looping first, including ones about to be hidden, and visibility
                // is then decided below.
                _AnimationStateContainers[i] = _AnimationContainers[i][_AnimationContainers[i].name];
                _AnimationStateContainers[i].normalizedTime = 1f;
                _AnimationStateContainers[i].speed = 1f;
                _AnimationStateContainers[i].wrapMode = WrapMode.Loop;
                _AnimationContainers[i].Play();
            }

            if (g.gl.UserShip[ship_array_idx].loads == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    _AnimationContainers[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Same banding as mode 0; for example, loads 300 of dwt 1000 give 0.3, which shows
                // containers 0 and 1.
                float ratio = (float)g.gl.UserShip[ship_array_idx].loads / (float)g.gl.UserShip[ship_array_idx].dwt;
                if (ratio > 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!_AnimationContainers[i].gameObject.activeSelf)
                        {
                            // No LoadContainer call here: the loop above has already started every
                            // clip at normalizedTime 1.
                            _AnimationContainers[i].gameObject.SetActive(true);
                        }
                    }
                }
                else if (ratio > 0.5f && ratio <= 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 3)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            // Hidden containers are not restarted here; a later mode-0 call runs
                            // LoadContainer when it shows them again.
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else if (ratio > 0.25f && ratio <= 0.5f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 2)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 1)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Same three modes as the first overload, but the container count follows shipping_weight
    /// instead of the stored loads; dwt is still read from the indexed ship.
    /// </summary>
    public void SetAnimation(int ship_array_idx, int ani_type, int shipping_weight)
    {
        if (ani_type == 2)
        {
            for (int i = 0; i < 4; i++)
            {
                _AnimationStateContainers[i] = _AnimationContainers[i][_AnimationContainers[i].name];
                _AnimationStateContainers[i].normalizedTime = 1f;
                _AnimationStateContainers[i].speed = 1f;
                _AnimationStateContainers[i].wrapMode = WrapMode.Loop;
                _AnimationContainers[i].Play();
            }
        }
        else if (ani_type == 0)
        {
            // idle
            if (shipping_weight == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    _AnimationContainers[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // For example, shipping_weight 800 against dwt 1000 gives 0.8, which is above
                // 0.75, so all four containers are shown.
                float ratio = (float)shipping_weight / (float)g.gl.UserShip[ship_array_idx].dwt;
                if (ratio > 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!_AnimationContainers[i].gameObject.activeSelf)
                        {
                            _AnimationContainers[i].gameObject.SetActive(true);
                            // A newly shown container plays from normalizedTime 0 through
                            // LoadContainer.
                            LoadContainer(i);
                        }
                    }
                }
                else if (ratio > 0.5f && ratio <= 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 3)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                                LoadContainer(i);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else if (ratio > 0.25f && ratio <= 0.5f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 2)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                                LoadContainer(i);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 1)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                                LoadContainer(i);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        else
        {
            // both
            for (int i = 0; i < 4; i++)
            {
                _AnimationStateContainers[i] = _AnimationContainers[i][_AnimationContainers[i].name];
                _AnimationStateContainers[i].normalizedTime = 1f;
                _AnimationStateContainers[i].speed = 1f;
                _AnimationStateContainers[i].wrapMode = WrapMode.Loop;
                _AnimationContainers[i].Play();
            }

            // A zero weight hides every container, even when the ship's stored loads are nonzero.
            if (shipping_weight == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    _AnimationContainers[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // For example, 250 against dwt 1000 gives exactly 0.25, which falls in the lowest
                // band, so only container 0 shows.
                float ratio = (float)shipping_weight / (float)g.gl.UserShip[ship_array_idx].dwt;
                if (ratio > 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!_AnimationContainers[i].gameObject.activeSelf)
                        {
                            _AnimationContainers[i].gameObject.SetActive(true);
                        }
                    }
                }
                else if (ratio > 0.5f && ratio <= 0.75f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 3)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else if (ratio > 0.25f && ratio <= 0.5f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 2)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 1)
                        {
                            if (!_AnimationContainers[i].gameObject.activeSelf)
                            {
                                _AnimationContainers[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            _AnimationContainers[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts one container's clip from normalizedTime 0 at normal speed and looping, so it plays
    /// from its beginning, unlike the looping branches that start at 1. container_model_idx must be
    /// between 0 and 3.
    /// </summary>
    private void LoadContainer(int container_model_idx)
    {
        _AnimationStateContainers[container_model_idx] = _AnimationContainers[container_model_idx][_AnimationContainers[container_model_idx].name];
        _AnimationStateContainers[container_model_idx].normalizedTime = 0f;
        _AnimationStateContainers[container_model_idx].speed = 1f;
        _AnimationStateContainers[container_model_idx].wrapMode = WrapMode.Loop;
        _AnimationContainers[container_model_idx].Play();
    }
}
