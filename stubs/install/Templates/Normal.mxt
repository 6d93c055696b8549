MAPDOCUMENT
title=Normal
