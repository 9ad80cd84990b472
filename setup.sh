#!/usr/bin/env bash
# Installs, as root with no input, what a clean Debian machine lacks to build, test and run the game.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y --no-install-recommends xvfb libsdl2-2.0-0 libopenal-dev libfreeimage-dev \
  libfreetype-dev fontconfig fonts-dejavu-core ffmpeg openbox
# The content builder imports .wav files through these names.
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
