/*
 * Wraps the checkpoint list so XmlSerializer can handle it as one root object.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Checkpoints
{
    public List<Checkpoint> checkpoints;
}
