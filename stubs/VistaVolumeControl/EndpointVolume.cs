// Stand-in for the outside VistaVolumeControl library, written from its callers: the master
// volume of the default playback device, handed on to NAudio's Core Audio API.
using NAudio.CoreAudioApi;

namespace VistaVolumeControl
{
    public class EndpointVolume
    {
        readonly AudioEndpointVolume endpoint = new MMDeviceEnumerator()
            .GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia).AudioEndpointVolume;

        /// <summary>The output level, from 0 to 1.</summary>
        public float MasterVolume
        {
            get { return endpoint.MasterVolumeLevelScalar; }
            set { endpoint.MasterVolumeLevelScalar = value; }
        }

        public void VolumeUp()
        {
            endpoint.VolumeStepUp();
        }

        public void VolumeDown()
        {
            endpoint.VolumeStepDown();
        }
    }
}
