/*
 * Plain data holders for audio output: AudioDevice carries an id, name and description through
 * properties over private fields, and AudioModule pairs a module name with its devices.
 */
using System.Collections.Generic;

namespace Zensatec.Player
{
    public class AudioDevice
    {
        string id;
        public            string            Id{	get {	return            this.id;	}
            set
            {
                this.id=value;
            }
        }
        string description;
        public            string            Description{	get {	return            this.description;	}
            set
            {
                this.description=value;
            }
        }
        string name;
        public            string            Name{	get {	return            this.name;	}
            set
            {
                this.name=value;
            }
        }
        public  AudioDevice()
        {
        }
    }

    /// <summary>
    /// An audio output module with the devices it can play to.
    /// </summary>
    public class AudioModule
    {
        public string Name { get; set; }

        /// <summary>
        /// Starts out null because nothing initialises it, so callers must assign a list before
        /// adding devices.
        /// </summary>
        public List<AudioDevice> AudioDevices { get; set; }
    }
}
